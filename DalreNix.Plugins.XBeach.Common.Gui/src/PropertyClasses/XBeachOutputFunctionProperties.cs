/*
 * Presents an output function in the property grid as an expandable object labelled with the
 * function name. It shows the number of values on the function's first argument and the names of
 * its components.
 */
using System.ComponentModel;
using ObraZo.Functions;
using ObraZo.Shell.Gui;
using ObraZo.Utils;
using System.Linq;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [TypeConverter(typeof (ExpandableObjectConverter))]
    public class XBeachOutputFunctionProperties : ObjectProperties<Function>
    {
        [DisplayName("Number of output times")]
        [Description("Number of output times available in this output variable")]
        public double Count
        {
            // Counts the values of the first argument, which the description treats as the output
            // time axis.
            get { return data.Arguments[0].Values.Count; }
        }

        [DisplayName("Components")]
        [Description("Components of this output variable")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public string[] Components
        {
            get { return data.Components.Select(c => c.Name).ToArray(); }
        }

        public override string ToString()
        {
            return data.Name;
        }
    }
}
