namespace ObraZo.Utils.NetCdf
{
    /// <summary>
    /// A handle to a variable of an open <see cref="NetCdfFile"/>.
    /// </summary>
    public class NetCdfVariable
    {
        internal NetCdfVariable(int ncId, int varId)
        {
            NcId = ncId;
            VarId = varId;
        }

        /// <summary>
        /// The id of the file that holds the variable.
        /// </summary>
        internal int NcId { get; }

        /// <summary>
        /// The variable's id in the file.
        /// </summary>
        internal int VarId { get; }
    }
}
