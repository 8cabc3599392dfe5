/*
 * Lists the back boundary options with fixed integer values 0 to 2, each carrying a Description
 * attribute that holds its display text.
 */
using System.ComponentModel;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    /// <summary>
    /// See XBeach documentation.
    /// </summary>
    public enum BackBoundaryType
    {
        [Description("Constant")] Constant = 0,
        [Description("Varying with offshore level")] VaryingWithOffShoreWaterLevel = 1,
        [Description("Dry")] Dry = 2
    }

}
