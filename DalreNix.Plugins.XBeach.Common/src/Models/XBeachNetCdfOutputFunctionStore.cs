/*
 * Exposes the variables of an XBeach NetCDF output file as read-only functions. ConstructFunctions
 * indexes the variables by name and builds three groups. Each "_mean" variable becomes one
 * function that carries its _mean, _min, _max and _var statistics as components. Most other
 * variables become global functions. When the point variables exist, it also builds a point-type
 * function, one function holding every "point_" variable, and a runup gauge filtered from it.
 * ConstructFunction turns each NetCDF dimension into an argument, with time dimensions first as
 * DateTime "Time" arguments, then adds the components and points the function at this store.
 */
namespace DalreNix.Plugins.XBeach.Common.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ObraZo.Functions;
    using ObraZo.Functions.Filters;
    using ObraZo.Functions.Generic;
    using ObraZo.Units;
    using ObraZo.Utils.NetCdf;
    using log4net;

    public class XBeachNetCdfOutputFunctionStore : ReadOnlyNetCdfFunctionStoreBase
    {
        /// <summary>
        /// These suffixes both keep statistics out of the global functions and name the components
        /// of each mean function.
        /// </summary>
        private readonly string[] meanComponentNames = new[] {"_mean", "_min", "_max", "_var"};
        /// <summary>
        /// Coordinate variables that are left out of the global functions; AddArgument also marks
        /// arguments read from them with hasVariable = "false".
        /// </summary>
        private static readonly string[] HiddenVariables = new[] {"globalx", "globaly"};

        private static readonly ILog Log = LogManager.GetLogger(typeof(XBeachNetCdfOutputFunctionStore));

        [Obsolete("Only used for NHibernate")]
        public XBeachNetCdfOutputFunctionStore()
        {
        }

        public XBeachNetCdfOutputFunctionStore(string ncPath) : base(ncPath)
        {
        }

        /// <summary>
        /// Check whether the provided NetCDF file is a valid XBeach output file.
        /// </summary>
        /// <returns>Whether the output file is valid or not.</returns>
        public bool IsValidStore(bool silent=false)
        {
            try
            {
                // Opening the map file and disposing it at once is the whole check; any exception
                // it raises means the store is invalid.
                using (ReconnectToMapFile())
                {
                }
            }
            catch (Exception)
            {
                // With silent set, the method only returns false and writes no log error.
                if (!silent)
                {
                    Log.Error(Properties.Resources.XBeachNetCdfOutputFunctionStore_IsValidStore_Output_file_could_not_be_found_Maybe_it_was_moved_deleted_or_renamed);
                }
                return false;
            }
            return true;
        }

        protected override IList<string> TimeDimensionNames
        {
            // A new list is built on every call; the same names serve as time variable names,
            // since GetTimeVariableName maps each dimension to itself.
            get { return new List<string> {"globaltime", "pointtime", "meantime"}; }
        }

        protected override IList<string> TimeVariableNames
        {
            get { return TimeDimensionNames; }
        }

        protected override string GetTimeVariableName(string dimName)
        {
            return dimName;
        }

        protected override IEnumerable<IFunction> ConstructFunctions(IEnumerable<NetCdfVariableInfo> variableInfos)
        {
            // ToDictionary throws on a duplicate variable name.
            var allVariableNames = variableInfos.ToArray().ToDictionary(v => netCdfFile.GetVariableName(v.NetCdfDataVariable), v => v);

            var functionList = new List<IFunction>();
            functionList.AddRange(ConstructMeanOutputFunctions(allVariableNames));
            functionList.AddRange(ConstructGlobalOutputFunctions(allVariableNames));

            // Point functions are only built when both "pointtypes" and "point_xz" exist in the file.
            if (!allVariableNames.ContainsKey("pointtypes") || !allVariableNames.ContainsKey("point_xz"))
            {
                return functionList;
            }

            var pointTypes = ConstructFunction("pointtypes", allVariableNames["pointtypes"], false, false);
            functionList.Add(pointTypes);

            // group point components into one function
            var pointInfoVariableNames = allVariableNames.Keys.Where(k => k.StartsWith("point_")).ToArray();
            // The dimensions and unit come from point_xz, while every "point_" variable becomes a
            // component; e.g. "point_xz" gets the component name "xz".
            var pointOutput = ConstructFunction("pointoutput", allVariableNames["point_xz"], false, false, pointInfoVariableNames);
            functionList.Add(pointOutput);
            
            // Point types are doubles, so a type of 1 is matched within 1e-8 and not by exact
            // equality.
            if (pointTypes.GetValues<double>().Any(v => Math.Abs(v - 1.0) < 1e-8))
            {
                // create runup function by filtering the point output on pointtype = 1
                var runupIndices = pointTypes.GetValues<double>()
                                             .Select((v, i) => new {Value = v, Index = i})
                                             .Where(p => (Math.Abs(p.Value - 1.0) < 1e-8))
                                             .Select(p => (double)p.Index)
                                             .ToArray();

                // The positions of the type-1 entries (e.g. types [0, 1, 1] give 1.0 and 2.0) are
                // used as values of the second argument, which comes right after the time argument
                // when point_xz has a time dimension.
                var runupFunction = pointOutput.Filter(new VariableValueFilter<double>(pointOutput.Arguments[1], runupIndices));
                runupFunction.Name = "Runup gauge";
                functionList.Add(runupFunction);
            }

            return functionList;
        }

        private IEnumerable<IFunction> ConstructGlobalOutputFunctions(Dictionary<string, NetCdfVariableInfo> allVariableNames)
        {
            // Excludes statistics, the hidden coordinates and every name that contains "point", so
            // the point variables appear only in the point functions.
            return allVariableNames.Where(v =>
                    !meanComponentNames.Any(meanComponentName => v.Key.EndsWith(meanComponentName)) &&
                    !HiddenVariables.Contains(v.Key) &&
                    !v.Key.Contains("point"))
                .Select(variableInfoPair => ConstructFunction(variableInfoPair.Key, variableInfoPair.Value, true, false));
        }

        private IEnumerable<IFunction> ConstructMeanOutputFunctions(Dictionary<string, NetCdfVariableInfo> allVariableNames)
        {
            // For "H_mean" the function is named "H" and gets the components "H_mean", "H_min",
            // "H_max" and "H_var".
            return allVariableNames.Where(var => var.Key.Contains("_mean")).Select(variableInfoPair =>
                ConstructFunction(
                    variableInfoPair.Key.Replace("_mean", ""),
                    variableInfoPair.Value,
                    false,
                    true,
                    meanComponentNames.Select(cn => variableInfoPair.Key.Replace("_mean", "") + cn)
                ));
        }

        private IFunction ConstructFunction(string functionName, NetCdfVariableInfo variableInfo, bool isGlobalOutput, bool isMeanOutput,
            IEnumerable<string> componentNames = null)
        {
            // Without explicit components, the function has one component read from the variable
            // that has its own name.
            componentNames = componentNames ?? new[] { functionName };

            var func = new Function(functionName);
            func.Attributes["IsGlobalOutput"] = isGlobalOutput ? "true" : "false";
            func.Attributes["IsMeanOutput"] = isMeanOutput ? "true" : "false";

            // add arguments
            var dimensionNames = netCdfFile.GetDimensions(variableInfo.NetCdfDataVariable).Select(netCdfFile.GetDimensionName).ToArray();
            // Time dimensions become arguments before all other dimensions, so argument order does
            // not follow the order of the NetCDF dimensions.
            foreach (var dimName in dimensionNames.Where(name => TimeDimensionNames.Contains(name)))
            {
                AddArgument<DateTime>(func, "Time", GetTimeVariableName(dimName));
            }
            // Each non-time dimension is read from the variable of the same name; AddArgument
            // marks it virtual when no such variable exists.
            foreach (var dimName in dimensionNames.Where(name => !TimeDimensionNames.Contains(name)).ToList())
            {
                AddArgument<double>(func, dimName, dimName);
            }

            // add components
            var unitSymbol = netCdfFile.GetAttributeValue(variableInfo.NetCdfDataVariable, "units");

            foreach (var componentName in componentNames)
            {
                // The component name is the text after the first underscore, so "H_max" becomes
                // "max" and "zs" stays "zs".
                var variableName = componentName.Contains("_") ? componentName.Substring(componentName.IndexOf("_") + 1) : componentName;
                AddComponent(func, variableName, componentName, unitSymbol);
            }

            // Setting the store links the function back to this file for its values.
            func.Store = this;

            return func;
        }

        private void AddArgument<T>(IFunction function, string argumentName, string ncVariableName)
        {
            var variable = new Variable<T>{ Name = argumentName, IsEditable = false };

            // If the nc variable could not be retrieved because it does not exist, mark the argument as virtual.
            if (netCdfFile.GetVariableByName(ncVariableName) == null)
            {
                // The isVirtual flag records that the argument has no NetCDF variable of its own.
                variable.Attributes["isVirtual"] = "true";
            }

            // Add the name of the nc variable as an attribute to the argument.
            variable.Attributes["ncName"] = ncVariableName;
            variable.Attributes["hasVariable"] = ncVariableName == "globalx" || ncVariableName == "globaly" ? "false" : "true";

            // Read the reference date and store it as an attribute to the argument.
            if (typeof(T) == typeof(DateTime))
            {
                // Only time arguments get a reference date, read from the time variable named by
                // ncVariableName.
                variable.Attributes["ncRefDate"] = ReadReferenceDateFromFile(ncVariableName);
            }

            function.Arguments.Add(variable);
        }

        private void AddComponent(IFunction function, string variableName, string ncVariableName, string unitSymbol)
        {
            // The no-data value comes from each component's own NetCDF variable, while the unit's
            // name and symbol both take the raw "units" attribute text.
            var component = new Variable<Double>
                                {
                                    NoDataValue = GetNoDataValue(ncVariableName),
                                    Name = variableName,
                                    IsEditable = false,
                                    Unit = new Unit(unitSymbol, unitSymbol)
                                };            
            
            // Add the name of the nc variable as an attribute to the component.
            component.Attributes["ncName"] = ncVariableName;
            component.Attributes["hasVariable"] = "true";

            function.Components.Add(component);
        }

    }
}
