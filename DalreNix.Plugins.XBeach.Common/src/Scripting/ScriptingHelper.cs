/*
 * Static helpers for scripts that read values from a function, either all of them or only those of
 * its first component at one time.
 */
using System;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;

namespace DalreNix.Plugins.XBeach.Common.Scripting
{
    public class ScriptingHelper
    {
        public static T[] GetAllValues<T>(IFunction function)
        {
            return function.GetValues<T>().ToArray();
        }

        /// <summary>
        /// Filters on the argument named exactly "Time" and reads only the first component, so
        /// other components of a multi-component function are ignored.
        /// </summary>
        public static Double[] GetValuesAtTime(IFunction function, DateTime time)
        {
            var timeFilter = new VariableValueFilter<DateTime>(GetArgumentByName(function, "Time"), time);
            return function.Components[0].GetValues<Double>(new[] {timeFilter}).ToArray();
        }

        public static IVariable GetArgumentByName(IFunction variable, string name)
        {
            // Names are compared with case-sensitive ordinal equality; the first match wins, and
            // null is returned when none matches.
            return variable.Arguments.FirstOrDefault(a => a.Name == name);
        }
    }
}
