/*
 * Shows a 1D model's runup gauge signal and its relative runup for a property grid, each wrapped
 * in a new XBeachRunupSignalProperties that the grid expands.
 */
using System.ComponentModel;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Runup")]
    public class RunupOutputProperties : ObjectProperties<XBeach1DModelRunupOutputWrapper>
    {
        [Category("General")]
        [DisplayName("Runup")]
        [Description("The absolute runup signal (waterlevel of the runup gauge)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public XBeachRunupSignalProperties Runup
        {
            get
            {
                // Without a wrapper, the grid still gets an object with null Data, so the
                // expandable entry stays visible.
                if (data == null)
                {
                    return new XBeachRunupSignalProperties {Data = null};
                }

                return new XBeachRunupSignalProperties {Data = data.Model.RunupGauge};
            }
        }

        [Category("General")]
        [DisplayName("Relative runup")]
        [Description("The runup signal relative to the mean waterlevel")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public XBeachRunupSignalProperties RelativeRunup
        {
            get
            {
                // Here the model and its RunupOutput are checked as well, since RelativeRunup is
                // read from RunupOutput.
                if (data == null || data.Model == null || data.Model.RunupOutput == null)
                {
                    return new XBeachRunupSignalProperties { Data = null };
                }

                return new XBeachRunupSignalProperties { Data = data.Model.RunupOutput.RelativeRunup };
            }
        }
    }
}
