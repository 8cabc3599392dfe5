/*
 * Lists the three back boundary condition choices, each with a Description attribute holding its
 * display text.
 */
using System.ComponentModel;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    /// <summary>
    /// Types of back boundary conditions.
    /// </summary>
    public enum BackBoundaryType
    {
        [Description("Constant")]
        Constant,
        [Description("Varying with offshore level")]
        VaryingWithOffShoreWaterLevel,
        [Description("Dry")]
        Dry
    }
}
