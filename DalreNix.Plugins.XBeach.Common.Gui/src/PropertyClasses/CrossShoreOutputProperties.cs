/*
 * Presents a 1D model's cross-shore output settings, read-only, for a property grid. It shows the
 * mean and global output variables, each wrapped in a new XBeachOutputFunctionProperties on every
 * read so that ExpandableArrayConverter can expand them, plus a fixed runup flag. All values are
 * reached through the XBeach1DModelCrossShoreOutputWrapper held in the inherited data field.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Cross-shore")]
    public class CrossShoreOutputProperties : ObjectProperties<XBeach1DModelCrossShoreOutputWrapper>
    {
        [Category("Output")]
        [DisplayName("Mean output")]
        [Description("Mean output variables")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachOutputFunctionProperties[] MeanOutput
        {
            get
            {
                var empty = new XBeachOutputFunctionProperties[] {};

                // When no wrapper is set, the grid gets an empty array rather than null, so it
                // still shows an empty list.
                if (data == null)
                {
                    return empty;
                }

                return data.Model.MeanOutputVariables.Select(v => new XBeachOutputFunctionProperties {Data = v}).ToArray();
            }
        }

        [Category("Output")]
        [DisplayName("Global output")]
        [Description("Global output variables")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachOutputFunctionProperties[] GlobalOutput
        {
            get
            {
                var empty = new XBeachOutputFunctionProperties[] {};

                if (data == null)
                {
                    return empty;
                }

                // Built the same way as MeanOutput, but from GlobalOutputVariables.
                return data.Model.GlobalOutputVariables.Select(v => new XBeachOutputFunctionProperties {Data = v}).ToArray();
            }
        }

        [Category("Output")]
        [DisplayName("Calculates runup")]
        [Description("Specifies whether the model calculates runup output")]
        public bool CalculateRunupOutput
        {
            get
            {
                // Constant: the getter reads no model state, so the grid always shows true.
                return true;
            }
        }
    }
}
