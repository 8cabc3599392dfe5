/*
 * Shows two runup signals in the property grid as expandable entries. The absolute signal is the
 * runup gauge of the owning model, and the relative signal comes from the runup output itself.
 * Each read builds a fresh wrapper, so the grid always shows the current objects.
 */
using System.ComponentModel;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("Runup")]
    public class RunupOutputProperties : ObjectProperties<RunupOutput>
    {
        /// <summary>
        /// This is null when the owner is not an XBeachGravel1DModel.
        /// </summary>
        private XBeachGravel1DModel Model
        {
            get { return data.Owner as XBeachGravel1DModel; }
        }

        [Description("The absolute runup signal (waterlevel of the runup gauge)")]
        [Category("General")]
        [DisplayName("Runup")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public XBeachRunupSignalProperties Runup
        {
            get
            {
                if (data != null)
                {
                    // The absolute signal is read from the owning model's gauge, not from the
                    // runup output. A null Model here throws when its property is read.
                    return new XBeachRunupSignalProperties { Data = ((XBeach1DModelBase)Model).RunupGauge };
                }

                // With no data, a wrapper around null is returned rather than null, so the grid
                // still has an object to expand.
                return new XBeachRunupSignalProperties { Data = null };
            }
        }
        [Description("The runup signal relative to the mean waterlevel")]
        [DisplayName("Relative runup")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("General")]
        public XBeachRunupSignalProperties RelativeRunup
        {
            get
            {
                if (data != null)
                {
                    return new XBeachRunupSignalProperties { Data = data.RelativeRunup };
                }

                return new XBeachRunupSignalProperties { Data = null };
            }
        }

    }
}
