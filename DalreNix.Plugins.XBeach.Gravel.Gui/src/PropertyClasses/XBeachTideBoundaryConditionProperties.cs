/*
 * Shows three read-only summaries of the tide signal. Duration is the largest value of the first
 * argument, while the maximum and minimum are read from the first component. Values are formatted
 * with "0.####", so 3600 shows as "3600" and 0.123456 as "0.1235". When no argument or component
 * exists, the result is "0".
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Api.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("Tide")]
    public class XBeachTideBoundaryConditionProperties:ObjectProperties<XBeachTideBoundaryCondition>
    {
        [Description("Duration (in seconds) of the tide signal")]
        [Category("General")]
        [DisplayName("Duration")]
        public string Duration
        {
            get
            {
                var function = data.Arguments.FirstOrDefault();
                // The MaxValue object is cast to double, so the argument's values must be stored
                // as double.
                return function != null ? ((double) function.Values.MaxValue).ToString("0.####") : "0";
            }
        }
        [DisplayName("Maximum")]
        [Category("General")]
        [Description("Maximum value of the tide signal")]
        public string Maximum
        {
            get
            {
                var function = data.Components.FirstOrDefault();
                // The same cast applies here; the components must hold double values.
                return function != null ? ((double) function.Values.MaxValue).ToString("0.####") : "0";
            }
        }
        [Category("General")]
        [Description("Minimum value of the tide signal")]
        [DisplayName("Minimum")]
        
        public string Minimum
        {
            get
            {
                var function = data.Components.FirstOrDefault();
                return function != null ? ((double) function.Values.MinValue).ToString("0.####") : "0";
            }
        }
    }
}
