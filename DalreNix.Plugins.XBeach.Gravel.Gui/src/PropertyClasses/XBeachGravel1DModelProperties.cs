/*
 * Adapts a gravel 1D model for the property grid, with a General, an Input and an Output category.
 * Name reads and writes the model directly. Every other property is read-only and builds new
 * wrapper objects on each read, either a parameters descriptor or arrays of output-function
 * properties. The grid therefore always sees the model's current state.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("XBeach-G model")]
    public class XBeachGravel1DModelProperties : ObjectProperties<XBeachGravel1DModel>
    {
        [Category("General")]
        [DisplayName("Name")]
        [Description("Name of the model")]
        public string Name
        {
            get { return data.Name; }
            set { data.Name = value; }
        }

        [Category("Input")]
        [DisplayName("Parameters")]
        [Description("Parameters that will be written to the model as input")]
        [TypeConverter(typeof(XBeachModelParametersTypeConverter))]
        public XBeachModelParametersCustomTypeDescriptor Parameters
        {
            get
            {
                // Unlike the parameters-input properties, the descriptor here wraps the model
                // itself, so no owner lookup is needed.
                return new XBeachModelParametersCustomTypeDescriptor
                {
                    Data = data
                };
            }
        }

        [Category("Output")]
        [DisplayName("Mean output")]
        [Description("Mean output variables")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachOutputFunctionProperties[] MeanOutput
        {
            get
            {
                // Starts empty so that a null model gives the grid an empty array instead of null.
                var props = new XBeachOutputFunctionProperties[0];

                if (data != null)
                {
                    // One wrapper per mean output variable, in the model's order; if the model has
                    // three mean variables, the grid shows three expandable entries.
                    props = data.MeanOutputVariables.Select(v => new XBeachOutputFunctionProperties
                    {
                        Data = v
                    }).ToArray();
                }

                return props;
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
                var props = new XBeachOutputFunctionProperties[0];

                if (data != null)
                {
                    // Built the same way as MeanOutput, but over the model's global output
                    // variables.
                    props = data.GlobalOutputVariables.Select(v => new XBeachOutputFunctionProperties
                    {
                        Data = v
                    }).ToArray();
                }

                return props;
            }
        }

        [Category("Output")]
        [DisplayName("Calculates runup")]
        [Description("Specifies whether the model calculates runup output")]
        public bool CalculateRunupOutput
        {
            get 
            { 
                // The value is fixed and has no setter, so the grid shows it as read-only true
                // whatever the model holds.
                return true; 
            }
        }
    }
}
