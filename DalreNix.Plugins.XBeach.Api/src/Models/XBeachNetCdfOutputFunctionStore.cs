/*
 * Reads XBeach netCDF output as read-only functions. When the store builds its functions, it sorts
 * the file's variables into three groups: mean-statistics functions, global output functions, and
 * point functions. A run-up gauge function is added when any point is of type 1. Each function
 * gets time arguments first and then one argument per other dimension, with components linked back
 * to netCDF variables through "ncName" attributes. Each built function points back to this store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Units;
using ObraZo.Utils;
using ObraZo.Utils.NetCdf;
using log4net;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    public class XBeachNetCdfOutputFunctionStore : ReadOnlyNetCdfFunctionStoreBase
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(XBeachNetCdfOutputFunctionStore));

        public XBeachNetCdfOutputFunctionStore() { }
        public XBeachNetCdfOutputFunctionStore(string ncPath) : base(ncPath) { }

        /// <summary>
        /// These names are left out of the global output functions, and AddArgument marks arguments
        /// with these names as having no backing variable.
        /// </summary>
        private static readonly string[] HiddenVariables = new[] { "globalx", "globaly" }; // bijv: representation of the fake globalx and globaly coordinates
        /// <summary>
        /// Suffixes of statistics variables; global output skips any name ending in one of these,
        /// and a mean function for "u" gets the components u_mean, u_min, u_max and u_var.
        /// </summary>
        private readonly string[] meanComponentNames = new[] { "_mean", "_min", "_max", "_var" }; // bijv: u_mean variable should be transformed into a mean output function with components

        /// <summary>
        /// Opening the file and disposing the connection at once only tests that it can be opened;
        /// any exception gives false, and silent suppresses the error log.
        /// </summary>
        public bool IsValidStore(bool silent = false)
        {
            try
            {
                using(ReconnectToMapFile()) {}
            }
            catch (Exception)
            {
                if (!silent)
                {
                    Log.Error("Output file could not be found. Maybe it was moved, deleted or renamed?");
                }
                return false;
            }
            return true;
        }

        #region Abstract implementations
        
        /// <summary>
        /// A new list is built on each call; its entries double as the time variable names.
        /// </summary>
        protected override IList<string> TimeDimensionNames { get { return new List<string> { "globaltime", "pointtime", "meantime" }; } }

        protected override IList<string> TimeVariableNames { get { return TimeDimensionNames; } }

        /// <summary>
        /// Map between netcdf dimension names and time variable names
        /// </summary>
        protected override string GetTimeVariableName(string dimName)
        {
            // Time variables in these files share their dimension's name, so the mapping is the
            // identity.
            return dimName;
        }

        /// <summary>
        /// Mean functions are added first, then global ones, then the point functions, which depend
        /// on the "pointtypes" values.
        /// </summary>
        protected override IEnumerable<IFunction> ConstructFunctions(IEnumerable<NetCdfVariableInfo> variableInfos)
        {
            // Convert the _mean variables to functions on their own and add them 
            // directly to the function store

            var variableInfoDic = variableInfos.ToArray().ToDictionary(v => netCdfFile.GetVariableName(v.NetCdfDataVariable), v => v);

            var functions = new List<IFunction>();

            functions.AddRange(ConstructMeanOutputFunctions(variableInfoDic));
            functions.AddRange(ConstructGlobalOutputFunctions(variableInfoDic));

            // Point functions are only built when both "pointtypes" and "point_xz" exist in the file.
            if (!variableInfoDic.ContainsKey("pointtypes") || !variableInfoDic.ContainsKey("point_xz"))
            {
                // Without both point variables, only mean and global functions are returned.
                return functions;
            }

            var typesFunction = ConstructFunction("pointtypes", variableInfoDic["pointtypes"], false, false);
            functions.Add(typesFunction);

            //create a map between relevant point dimensions
            var pointOutput = ConstructFunction("pointoutput", variableInfoDic["point_xz"], false, false, new[] { "point_xz", "point_yz", "point_zs" });
            // Takes its dimensions from point_xz but gets three components named by the text after
            // the first underscore: xz, yz and zs.
            functions.Add(pointOutput);

            //generate the RunUpGage
            if (typesFunction.GetValues<double>().Any(v => (Math.Abs(v - 1) < 1.0e-8)))
            {
                // Collects the positions whose point type is 1 within 1e-8, as doubles; types [0,
                // 1, 1] give [1.0, 2.0].
                var runupGageIndexes = typesFunction.GetValues<double>().
                    Select((v, i) => new KeyValuePair<int, double>(i, v)).
                    Where(p => (Math.Abs(p.Value - 1) < 1.0e-8)).
                    Select(p => (p.Key * 1.0)).
                    ToArray();

                // ConstructFunction adds time arguments before the others, so with one time
                // dimension Arguments[1] is the first non-time dimension, the point index.
                var runUpGage = pointOutput.Filter(
                    new VariableValueFilter<double>(pointOutput.Arguments[1], // run the filter on the second argument
                                                    runupGageIndexes));

                runUpGage.Name = "Runup gauge";

                functions.Add(runUpGage);
            }

            return functions;
        }

        /// <summary>
        /// Keeps every variable not ending in a statistics suffix, not hidden and not containing
        /// "point"; each becomes one function with a single component and IsGlobalOutput "true".
        /// </summary>
        private IEnumerable<IFunction> ConstructGlobalOutputFunctions(Dictionary<string, NetCdfVariableInfo> allVariableNames)
        {
            return allVariableNames
                .Where(v => !meanComponentNames.Any(meanComponentName => v.Key.EndsWith(meanComponentName)))
                .Where(v => !HiddenVariables.Contains(v.Key))
                .Where(v => !v.Key.Contains("point"))
                .Select(variableInfoPair => ConstructFunction(
                    variableInfoPair.Key,
                    variableInfoPair.Value,
                    true,
                    false));
        }

        /// <summary>
        /// Matches "_mean" anywhere in the name; "H_mean" becomes function "H", using the
        /// dimensions and units of H_mean for all four statistics components.
        /// </summary>
        private IEnumerable<IFunction> ConstructMeanOutputFunctions(Dictionary<string, NetCdfVariableInfo> allVariableNames)
        {
            return allVariableNames
                .Where(var => var.Key.Contains("_mean"))
                .Select(variableInfoPair => ConstructFunction(
                    variableInfoPair.Key.Replace("_mean", ""), 
                    variableInfoPair.Value, 
                    false,
                    true,
                    meanComponentNames.Select(cn => variableInfoPair.Key.Replace("_mean", "") + cn)));
        }

        /// <summary>
        /// private function to construct extra functions
        /// </summary>
        private IFunction ConstructFunction(string functionName, 
                                            NetCdfVariableInfo variableInfo,
                                            bool isGlobalOutput,
                                            bool isMeanOutput,
                                            IEnumerable<string> componentNames = null)
        {
            // By default the function has one component backed by the variable of the same name.
            if (componentNames == null) componentNames = new[] { functionName };

            var function = new Function(functionName);
            // Attributes are stored as the strings "true" and "false", not as booleans.
            function.Attributes["IsGlobalOutput"] = isGlobalOutput ? "true" : "false";
            function.Attributes["IsMeanOutput"] = isMeanOutput ? "true" : "false";

            var dimensionNames = netCdfFile.GetDimensions(variableInfo.NetCdfDataVariable).Select(netCdfFile.GetDimensionName).ToArray();//dimension names

            //create time arguments from dimensions
            var timeVariableNames = dimensionNames.Where(name => TimeDimensionNames.Contains(name));
            // Every time dimension becomes an argument named "Time" and is added before any other
            // argument, which fixes argument order.
            foreach (var dimensionName in timeVariableNames)
            {
                AddArgument<DateTime>(function, "Time", GetTimeVariableName(dimensionName));
            }

            //create other arguments from dimensions
            foreach (var dimensionName in dimensionNames.Where(name => !TimeDimensionNames.Contains(name)).ToList())
            {
                // Non-time arguments take the dimension name both as argument name and as netCDF
                // variable name.
                AddArgument<double>(function, dimensionName, dimensionName);
            }

            // Units are read once from the data variable and shared by all components, including
            // the min, max and var components of a mean function.
            var units = netCdfFile.GetAttributeValue(variableInfo.NetCdfDataVariable, "units");

            //create component(s)
            foreach (var componentName in componentNames)
            {
                // Drops the text up to the first underscore: "H_min" gives "min", "point_zs" gives
                // "zs", and "zs" stays "zs".
                var variableName = componentName.Contains("_") ? componentName.Substring(componentName.IndexOf("_") + 1) : componentName;
                AddComponent(function, variableName, componentName, units);
            }

            // Values are later read through this store.
            function.Store = this;

            return function;
        }

        private void AddArgument<T>(IFunction function, string argumentName, string ncVariableName)
        {
            var argument = new Variable<T>
            {
                Name = argumentName,
                IsEditable = false
            };

            var dataVariable = netCdfFile.GetVariableByName(ncVariableName);
            if (dataVariable == null)
            {
                // A dimension without a variable of the same name is marked virtual but still gets
                // its ncName.
                argument.Attributes["isVirtual"] = "true";
            }
            argument.Attributes["ncName"] = ncVariableName;
            // globalx and globaly are flagged as having no variable even when the file holds them.
            argument.Attributes["hasVariable"] = ncVariableName == "globalx" || ncVariableName == "globaly" ? "false" : "true";

            if (typeof(T) == typeof(DateTime))
            {
                // Time arguments carry the reference date read from the file for their variable.
                argument.Attributes["ncRefDate"] = ReadReferenceDateFromFile(ncVariableName);
            }

            function.Arguments.Add(argument);
        }

        private void AddComponent(IFunction function, string variableName, string ncVariableName, string unitSymbol)
        {
            var variable = new Variable<double>
            {
                NoDataValue = GetNoDataValue(ncVariableName),
                Name = variableName,
                IsEditable = false,
                Unit = new Unit(unitSymbol, unitSymbol)
            };
            variable.Attributes["ncName"] = ncVariableName;
            variable.Attributes["hasVariable"] = "true";

            function.Components.Add(variable);
        }

        #endregion
    }
}
