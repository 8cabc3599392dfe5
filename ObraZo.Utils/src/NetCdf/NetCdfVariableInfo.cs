namespace ObraZo.Utils.NetCdf
{
    /// <summary>
    /// Holds a data variable of a netCDF file for the stores that turn variables into functions.
    /// </summary>
    public class NetCdfVariableInfo
    {
        public NetCdfVariableInfo()
        {
        }

        public NetCdfVariableInfo(NetCdfVariable netCdfDataVariable)
        {
            NetCdfDataVariable = netCdfDataVariable;
        }

        /// <summary>
        /// The variable that holds the data.
        /// </summary>
        public NetCdfVariable NetCdfDataVariable { get; set; }
    }
}
