/*
 * Shows a parameters-input object in the property grid by building a parameters descriptor over
 * the object's owning gravel model, so the grid edits that model's parameters rather than the
 * input object itself.
 */
using System.ComponentModel;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("Parameters")]
    public class ParametersInputProperties : ObjectProperties<ParametersInput>
    {
        [Category("General")]
        [DisplayName("Parameters")]
        [Description("Parameters that will be written to the model as input")]
        [TypeConverter(typeof(XBeachModelParametersTypeConverter))]
        public XBeachModelParametersCustomTypeDescriptor Parameters
        {
            get
            {
                // A fresh descriptor is built on every read; the owner is cast with as, so an
                // owner that is not an XBeachGravel1DModel gives a descriptor whose Data is null.
                return new XBeachModelParametersCustomTypeDescriptor
                {
                    Data = data.Owner as XBeachGravel1DModel
                };
            }
        }
    }
}
