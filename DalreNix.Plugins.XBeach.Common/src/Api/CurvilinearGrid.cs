/*
 * Protobuf-serializable grid of SizeN by SizeM nodes whose X and Y coordinates are stored as flat
 * arrays of SizeN*SizeM values.
 */
using ProtoBuf;

namespace DalreNix.Plugins.XBeach.Common.Api
{
    [ProtoContract]
    public class CurvilinearGrid
    {
        [ProtoMember(1)] public int SizeN;
        [ProtoMember(2)] public int SizeM;
        [ProtoMember(3)] public double[] X;
        [ProtoMember(4)] public double[] Y;

        public int Length
        {
            get { return SizeN*SizeM; }
        }

        /// <summary>
        /// The copy gets new size fields but shares the same X and Y arrays as this grid.
        /// </summary>
        public CurvilinearGrid Clone()
        {
            return new CurvilinearGrid
                       {
                           SizeM = SizeM,
                           SizeN = SizeN,
                           X = X,
                           Y = Y
                       };
        }
    }
}
