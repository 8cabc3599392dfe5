/*
 * Lists, for a property grid, where a 1D model writes point output and which variables it writes
 * there, reading both from the model's XBeachOutputNetCdfStore. Locations come from the xz
 * component of the function named pointoutput, taken at its earliest Time value and kept only
 * where the matching pointtypes entry is zero. Variables are the remaining pointoutput components.
 * A missing store, function or component ends in an empty array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Point(s)")]
    public class PointOutputProperties : ObjectProperties<XBeach1DModelPointOutputWrapper>
    {
        [Category("Output")]
        [DisplayName("Locations")]
        [Description("Cross-shore positions of point output")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public string[] PointOutputLocations
        {
            get
            {
                var empty = new string[] {};

                // Any missing link in the chain from wrapper to output store gives an empty list.
                if (data == null || data.Model == null || data.Model.XBeachOutputNetCdfStore == null)
                {
                    return empty;
                }

                var pointOutput = data.Model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointoutput");
                var pointTypesFunction = data.Model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointtypes");

                if (pointOutput == null || pointTypesFunction == null)
                {
                    return empty;
                }

                var points = pointOutput.Components.FirstOrDefault(c => c.Name == "xz");

                if (points == null)
                {
                    return empty;
                }

                var pointTypes = pointTypesFunction.Components[0].GetValues<double>().ToArray();
                // Filters xz to the single earliest timestamp, so one position is read per point
                // rather than one per time step.
                var values = points.GetValues<double>(new VariableValueFilter<DateTime>(GetArgumentByName(points, "Time"), GetArgumentValues<DateTime>(points, "Time").ToArray().Min())).ToArray();
                // The two arrays are paired by index; if their lengths differ, no pairing is
                // attempted and the list is empty.
                if (pointTypes.Length == values.Length)
                {
                    // Keeps positions whose type is zero within 1E-6 and formats them; e.g. values
                    // {10, 25.456, 40} with types {0, 1, 0} give "10 [m]" and "40 [m]".
                    return values.Where((t, i) => Math.Abs(pointTypes[i]) < 1E-6).Select(x => x.ToString("0.## [m]")).ToArray();
                }

                return empty;
            }
        }


        [Category("Output")]
        [DisplayName("Variables")]
        [Description("Point output variables")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachOutputFunctionProperties[] PointOutput
        {
            get
            {
                var empty = new XBeachOutputFunctionProperties[] {};

                if (data == null || data.Model == null || data.Model.XBeachOutputNetCdfStore == null)
                {
                    return empty;
                }

                var pointOutput = data.Model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointoutput");
                var pointTypesFunction = data.Model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointtypes");

                if (pointOutput == null || pointTypesFunction == null)
                {
                    return empty;
                }

                // Drops the xz and yz position components and wraps every other component so the
                // grid can expand it.
                return pointOutput.Components.Where(c => c.Name != "xz" && c.Name != "yz").Select(c => new XBeachOutputFunctionProperties {Data = c}).ToArray();
            }
        }

        private static IVariable GetArgumentByName(IFunction variable, string argumentName)
        {
            return variable.Arguments.FirstOrDefault(a => a.Name == argumentName);
        }

        /// <summary>
        /// Returns a materialised array of the named argument's values, or an empty array when the
        /// function has no argument by that name.
        /// </summary>
        private static IEnumerable<TValues> GetArgumentValues<TValues>(IFunction variable, string argumentName)
        {
            var argument = GetArgumentByName(variable, argumentName);

            if (argument != null)
            {
                return argument.GetValues<TValues>().ToArray();
            }

            return new TValues[] {};
        }
    }
}
