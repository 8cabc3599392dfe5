/*
 * Grid of SizeN by SizeM points, with coordinates in arrays X and Y, serialized by protobuf under
 * tags 1 to 4.
 */
using ProtoBuf;

namespace DalreNix.Plugins.XBeach.Api
{
    [ProtoContract]
    public class CurvilinearGrid
    {
        [ProtoMember(1)]
        public int SizeN;

        [ProtoMember(2)]
        public int SizeM;

        [ProtoMember(3)]
        public double[] X;

        [ProtoMember(4)]
        public double[] Y;

        public int Length
        {
            get { return SizeN*SizeM; }
        }

        public CurvilinearGrid Clone()
        {
            // Sizes are copied, but the clone shares this grid's X and Y arrays.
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
