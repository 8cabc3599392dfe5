namespace ObraZo.Utils.NetCdf
{
    /// <summary>
    /// A handle to a dimension of an open <see cref="NetCdfFile"/>.
    /// </summary>
    public class NetCdfDimension
    {
        internal NetCdfDimension(int ncId, int dimId)
        {
            NcId = ncId;
            DimId = dimId;
        }

        /// <summary>
        /// The id of the file that holds the dimension.
        /// </summary>
        internal int NcId { get; }

        /// <summary>
        /// The dimension's id in the file.
        /// </summary>
        internal int DimId { get; }
    }
}
