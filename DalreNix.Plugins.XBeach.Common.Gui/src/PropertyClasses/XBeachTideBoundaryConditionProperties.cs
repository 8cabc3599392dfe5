/*
 * Shows read-only summary values of a tide boundary condition in the property grid. The duration
 * is the largest value of its first argument, and the maximum and minimum are the extreme values
 * of its first component.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Models;
using ObraZo.Units;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Tide")]
    public class XBeachTideBoundaryConditionProperties : ObjectProperties<XBeachTideBoundaryCondition>
    {
        [Category("General")]
        [DisplayName("Duration")]
        [Description("Duration (in seconds) of the tide signal")]
        public string Duration
        {
            get
            {
                var variable = data.Arguments.FirstOrDefault();
                // Formatted with up to four decimals in the current culture, so 43200.5 gives
                // "43200.5". When there is no argument, the text is "0".
                return (variable != null) ? ((double) variable.Values.MaxValue).ToString("0.####") : "0";
            }
        }

        [Category("General")]
        [DisplayName("Maximum")]
        [Description("Maximum value of the tide signal")]
        public string Maximum
        {
            get
            {
                var variable = data.Components.FirstOrDefault();
                // Like Duration, this falls back to "0" when the condition has no component.
                return (variable != null) ? ((double) variable.Values.MaxValue).ToString("0.####") : "0";
            }
        }

        [Category("General")]
        [DisplayName("Minimum")]
        [Description("Minimum value of the tide signal")]
        public string Minimum
        {
            get
            {
                var variable = data.Components.FirstOrDefault();
                return (variable != null) ? ((double) variable.Values.MinValue).ToString("0.####") : "0";
            }
        }
    }
}
