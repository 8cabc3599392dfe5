/*
 * Extension methods for XBeach1DModelBase that manage its parameters and output functions and
 * export its XBeach input files. WriteParamsTxt is the main export path: GetGroupedParameters
 * merges the model's parameters with fixed grid and time entries, WriteCategory writes each
 * category to params.txt, wave and tide input are appended when no category already wrote them,
 * and the output sections follow, before x.grd, y.grd and bed.dep are written.
 * InitializeOutputVariables builds TimeSeries functions tagged with "_global", "_mean" or "_point"
 * suffixes. GetOutputVariables finds them by that suffix, either among the model's data items or
 * in the NetCDF store, depending on ReadResultsFromFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    public static class XBeach1DModelBaseExtensions
    {
        #region GUI

        /// <summary>
        /// Removes all the output variables that are not supported
        /// by current XBeach exe.
        /// </summary>
        public static void RemoveUnsupportedOutputVariables(this XBeach1DModelBase model)
        {
            // The list is copied first, so the loop runs over a fixed snapshot while
            // RemoveOutputVariable changes the model's data items.
            foreach (var functionToDelete in model.GlobalOutputVariables.ToList())
            {
                try
                {
                    // The returned array is discarded, so this call only probes whether the output
                    // exists. Any exception it throws marks the variable as unsupported.
                    model.XBeach.GetDoubleOutputArray(functionToDelete.Name);
                }
                catch (Exception)
                {
                    model.Log.WarnFormat("Requested output not found: \"{0}\". Output item will be removed from the list", functionToDelete.Name);
                    // The tag is rebuilt the same way InitializeOutputVariables builds it for
                    // global outputs, so "zs" becomes "zs_global". Only global outputs are checked
                    // here.
                    RemoveOutputVariable(model, functionToDelete.Name + "_global");
                }
            }
        }

        public static void ClearAllOutputFunctions(this XBeach1DModelBase model)
        {
            // With no bathymetry, xValues stays empty, so functions are still cleared but their x
            // argument is not reseeded.
            var xValues = model.Bathymetry == null ? new List<double>() : model.Bathymetry.XCoordinates.ToList();
            // When results come from file, the output functions are left as they are, but the
            // runup gauge below is still cleared.
            if(!model.ReadResultsFromFile)
            {
                ClearOutputFunstionsList(model.GlobalOutputVariables, xValues);
                ClearOutputFunstionsList(model.MeanOutputVariables, xValues);
                ClearOutputFunstionsList(model.PointOutputVariables, xValues);
            }

            if(model.RunupGauge != null)
            {
                model.RunupGauge.Clear();
            }
        }

        #endregion // GUI

        /// <summary>
        /// Clears each function's values. For functions that carry the x dimension, it also reseeds
        /// globalx with the bathymetry x coordinates and globaly with a single 0.
        /// </summary>
        private static void ClearOutputFunstionsList(IEnumerable<IFunction> variablesList, IList<double> xValues)
        {
            foreach (var function in variablesList)
            {
                function.Clear();
                // Only functions built with addXDimension have more than two arguments: index 0
                // from TimeSeries, then globaly at 1 and globalx at 2. Point outputs are skipped.
                if (xValues.Any() && function.Arguments.Count > 2)
                {
                    function.Arguments[2].SetValues(xValues);
                    function.Arguments[1].SetValues(new[] { 0.0 }); // Only one (first) zg component must be active for this variable
                }
            }
        }

        #region Parameters

        /// <returns>The parameter from parameter pool if available, 
        /// otherwise null</returns>
        public static XBeachModelParameter<T> AddParameter<T>(this XBeach1DModelBase model,
            IEnumerable<IXBeachModelParameter> possibleParameters, string name, T value, bool isFixed)
        {
            // Names are compared case-insensitively, so "XFile" finds "xfile", and the new
            // parameter takes the pool's spelling. A name absent from the pool returns null and
            // leaves the model unchanged.
            var parameter = possibleParameters.FirstOrDefault(p => p.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (parameter == null)
            {
                return null;
            }

            // Category, description, name and units come from the pool entry; only the value and
            // IsFixed come from the caller. Nothing checks for an existing parameter of the same
            // name, so calling this twice adds two.
            var newParameter = new XBeachModelParameter<T>
            {
                Category = parameter.Category,
                Description = parameter.Description,
                Name = parameter.Name,
                IsFixed = isFixed,
                Value = value,
                Units = parameter.Units
            };

            model.Parameters.Add(newParameter);

            return newParameter;
        }

        /// <summary>
        /// Same lookup as the public overload, but it adds to the collection passed in, always
        /// marks the parameter fixed, and silently does nothing for names not in the pool.
        /// </summary>
        private static void AddParameter<T>(ICollection<IXBeachModelParameter> currentParameters, IEnumerable<IXBeachModelParameter> possibleParameters, 
            string name, T value)
        {
            var parameter = possibleParameters.FirstOrDefault(p => p.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (parameter == null)
            {
                return;
            }

            var newParameter = new XBeachModelParameter<T>
            {
                Category = parameter.Category,
                Description = parameter.Description,
                Name = parameter.Name,
                IsFixed = true,
                Value = value,
                Units = parameter.Units
            };

            currentParameters.Add(newParameter);
        }

        /// <summary>
        /// Extracts a value of specific parameter
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="model"></param>
        /// <param name="name">Parameter name</param>
        /// <returns></returns>
        public static T GetParameterValue<T>(this XBeach1DModelBase model, string name)
        {
            // Throws InvalidCastException, raised by GetParameter, when no parameter of type T has
            // this name.
            return GetParameter<T>(model, name).Value;
        }

        /// <summary>
        /// Returns XBeach model parameter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static XBeachModelParameter<T> GetParameter<T>(this XBeach1DModelBase model, string name)
        {
            XBeachModelParameter<T> parameter;
            // A missing name and a parameter of a different value type both end up in the same
            // exception.
            if (!HasParameter(model, name, out parameter))
            {
                throw new InvalidCastException("Parameter of specified type with specified tag was not found.");
            }

            return parameter;
        }

        /// <summary>
        /// Determines whether model has a specific paramater
        /// </summary>
        /// <typeparam name="T">Type of the parameter</typeparam>
        /// <param name="model"></param>
        /// <param name="name">The parameter name</param>
        /// <param name="parameter">A output parameter</param>
        /// <returns>True is parameter was found, false otherwise</returns>
        public static bool HasParameter<T>(this XBeach1DModelBase model, string name,
                    out XBeachModelParameter<T> parameter)
        {
            // Unlike AddParameter, this match is exact and case-sensitive, and only the first
            // parameter with the name is considered.
            IXBeachModelParameter foundParam =
                            model.Parameters.FirstOrDefault(p => p.Name == name);
            // The stored type must equal typeof(T) exactly, so a double parameter requested as int
            // reports false. The cast below depends on this check.
            bool hasParameter = ((foundParam != null) && (foundParam.Type == typeof(T)));
            parameter = hasParameter ? (XBeachModelParameter<T>)foundParam : null;
            return hasParameter;
        }

        #endregion // Parameters

        /// <summary>
        /// Global outputs get one component named after the variable, and mean outputs get four
        /// statistic components. Point outputs get xz, yz and zs without the globaly/globalx
        /// arguments.
        /// </summary>
        public static void InitializeOutputVariables(this XBeach1DModelBase model)
        {
            foreach (var variableName in model.DefaultGlobalOutputParameters)
            {
                AddOutputVariable(model, variableName, variableName + "_global", new[]{variableName});
            }

            foreach (var variableName in model.DefaultMeanOutputParameters)
            {
                AddOutputVariable(model, variableName, variableName + "_mean", new[]{"min", "max", "mean", "var"});
            }

            foreach (var variableName in model.DefaultPointOutputParameters)
            {
                AddOutputVariable(model, variableName, variableName + "_point", new[]{"xz", "yz", "zs"}, false);
            }
        }

        public static IEnumerable<IFunction> GetOutputVariables(this XBeach1DModelBase model, string suffix)
        {
            if (!model.ReadResultsFromFile)
            {
                // The suffix is matched against the end of each output data item's tag, so any
                // suffix, including "_point", works on this branch.
                var outputDataItems = model.DataItems.Where(di => di.Role == DataItemRole.Output && di.Tag.EndsWith(suffix)).ToArray();
                if (!outputDataItems.Any())
                {
                    return new List<Function>();
                }

                return outputDataItems.Select(di => di.Value as Function);
            }

            if (model.XBeachOutputNetCdfStore == null)
            {
                return new List<IFunction>();
            }

            // On the file branch only "_global" and "_mean" map to NetCDF attributes. For example,
            // "_mean" selects functions whose IsMeanOutput attribute is "true".
            var attributeName = "";
            var attributeValue = "";
            switch (suffix)
            {
                case "_global":
                    attributeName = "IsGlobalOutput";
                    attributeValue = "true";
                    break;
                case "_mean":
                    attributeName = "IsMeanOutput";
                    attributeValue = "true";
                    break;
            }

            // Any other suffix, including "_point", leaves the attribute empty and returns an
            // empty list.
            if (attributeName == "" || attributeValue == "")
            {
                return new List<IFunction>();
            }

            // The Where is lazy, so the store's functions are filtered each time the result is
            // enumerated.
            return model.XBeachOutputNetCdfStore.Functions.Where(f => f.Attributes.ContainsKey(attributeName) && f.Attributes[attributeName] == attributeValue);
        }

        #region Input files

        /// <summary>
        /// Writes params.txt and json files
        /// </summary>
        public static void WriteParamsTxt(this XBeach1DModelBase model, string path = null)
        {
            // A null or empty path falls back to the model's explicit working directory.
            if (string.IsNullOrEmpty(path))
            {
                path = model.ExplicitWorkingDirectory;
            }

            // The directory is checked, honouring the overwrite flag, before any file in it is
            // created.
            XBeach1DModelBaseHelper.CheckOutputDir(path, model.OverWriteModelSetup);

            using (var paramsWriter = new StreamWriter(Path.Combine(path, "params.txt")))
            {
                WriteParamsHeader(paramsWriter);

                // Materialised once, so the loop and both Any checks below read the same groups.
                var groupedByCategory = GetGroupedParameters(model).ToArray();
                foreach (var category in groupedByCategory)
                {
                    WriteCategory(model, paramsWriter, category, path);
                }

                // When a category with this prefix exists, WriteCategory already wrote the wave
                // input inside it. Only otherwise is it written here, after all the categories.
                if (!groupedByCategory.Any(c => c.Key.StartsWith("Wave-spectrum boundary condition parameters")))
                {
                    model.WaveInput.WriteInputFile(model, paramsWriter, path);
                }

                // Same rule for tide input, except that this path writes its own section header
                // first.
                if (!groupedByCategory.Any(c => c.Key.StartsWith("Tide boundary conditions")))
                {
                    paramsWriter.WriteLine(" ");
                    paramsWriter.WriteLine("%%% Tide boundary conditions %%%");
                    paramsWriter.WriteLine(" ");
                    model.WriteTideInput(paramsWriter, path);
                }

                WriteOutputParagraphs(paramsWriter, model);
            }

            // These grid files are written after params.txt is closed. y.grd holds one zero per x
            // coordinate because the model is 1D; 5 points give "0 0 0 0 0 ".
            WriteArrayFile(Path.Combine(path, "x.grd"), model.Bathymetry.XCoordinates);
            WriteArrayFile(Path.Combine(path, "y.grd"), new double[model.Bathymetry.XCoordinates.Count()]);
            WriteArrayFile(Path.Combine(path, "bed.dep"), model.Bathymetry.ZCoordinates);
        }

        /// <summary>
        /// Writes the category header, then each parameter as "name   = value". Only string,
        /// double, bool and int parameters are written; others are skipped without notice.
        /// </summary>
        private static void WriteCategory(XBeach1DModelBase model, StreamWriter writer, IGrouping<string, IXBeachModelParameter> category, string exportPath)
        {
            writer.WriteLine(" ");
            writer.WriteLine("%%% {0} %%%", category.Key);
            writer.WriteLine(" ");

            foreach (var parameter in category)
            {
                var stringParameter = parameter as XBeachModelParameter<string>;
                if (stringParameter != null)
                {
                    writer.WriteLine("{0}   = {1}", parameter.Name, stringParameter.Value);
                    continue;
                }

                var doubleParameter = parameter as XBeachModelParameter<double>;
                if (doubleParameter != null)
                {
                    // "0.######" keeps at most six decimals and drops trailing zeros: 0.1234567
                    // becomes "0.123457" and 2.0 becomes "2".
                    writer.WriteLine("{0}   = {1}", parameter.Name,
                                     doubleParameter.Value.ToString("0.######", CultureInfo.InvariantCulture));
                    continue;
                }

                var boolParameter = parameter as XBeachModelParameter<bool>;
                if (boolParameter != null)
                {
                    // Booleans are written as 1 or 0, not as true or false.
                    writer.WriteLine("{0}   = {1}", parameter.Name, boolParameter.Value ? "1" : "0");
                    continue;
                }

                var intParameter = parameter as XBeachModelParameter<int>;
                if (intParameter != null)
                {
                    writer.WriteLine("{0}   = {1}", parameter.Name, intParameter.Value);
                }
            }

            // Wave and tide input are placed after the category's own parameters so they land in
            // the matching params.txt section.
            if (category.Key.StartsWith("Wave-spectrum"))
            {
                model.WaveInput.WriteInputFile(model, writer, exportPath);
            }

            if (category.Key.StartsWith("Tide boundary conditions"))
            {
                WriteTideInput(model, writer, exportPath);
            }
        }

        /// <summary>
        /// Works on a copy of the model's parameters, so the fixed grid and time entries never
        /// reach the model itself and are rebuilt on each call. Names missing from the pool are
        /// skipped.
        /// </summary>
        private static IEnumerable<IGrouping<string, IXBeachModelParameter>> GetGroupedParameters(XBeach1DModelBase model)
        {
            var modelParameters = model.Parameters.ToList();
            var possibleParameters = XBeach1DModelBaseHelper.GetPossibleParameters().ToArray();
            var stopTime = (model.StopTime - model.StartTime).TotalSeconds;

            AddParameter(modelParameters, possibleParameters, "xfile", "x.grd");
            AddParameter(modelParameters, possibleParameters, "yfile", "y.grd");
            AddParameter(modelParameters, possibleParameters, "vardx", true);
            // nx counts grid cells, not points: a bathymetry with 5 points gives nx = 4.
            AddParameter(modelParameters, possibleParameters, "nx", model.Bathymetry.NumPoints - 1);
            AddParameter(modelParameters, possibleParameters, "ny", 0);
            AddParameter(modelParameters, possibleParameters, "depfile", "bed.dep");
            AddParameter(modelParameters, possibleParameters, "posdwn", -1);
            AddParameter(modelParameters, possibleParameters, "tstart", 0.0);
            AddParameter(modelParameters, possibleParameters, "tstop", stopTime);
            // Output intervals are capped at the run duration: a 3600 s run with a 7200 s global
            // step gives tintg = 3600.
            AddParameter(modelParameters, possibleParameters, "tintg", Math.Min(stopTime, model.OutputTimeStepGlobal.TotalSeconds));
            AddParameter(modelParameters, possibleParameters, "tintp", Math.Min(stopTime, model.OutputTimeStepPoint.TotalSeconds));
            AddParameter(modelParameters, possibleParameters, "tintm", Math.Min(stopTime, model.OutputTimeStepMean.TotalSeconds));

            // GroupBy keeps the order in which each category first appears, so sections follow the
            // order of the parameters.
            return modelParameters.GroupBy(p => p.Category);
        }

        private static void WriteParamsHeader(StreamWriter writer)
        {
            writer.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
            writer.WriteLine("%%% XBeach parameter settings input file                                     %%%");
            writer.WriteLine("%%%                                                                          %%%");
            // The header records the local time of export, for example "05-Mar-2020 14:07:00".
            writer.WriteLine("%%% date:     " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "                                           %%%");
            writer.WriteLine("%%% DalreNix XBeach plugin                                                %%%");
            writer.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
            writer.WriteLine(" ");
        }

        /// <summary>
        /// The output lists come from the Default*OutputParameters collections, not from the
        /// current output functions, and no point output section is written.
        /// </summary>
        private static void WriteOutputParagraphs(StreamWriter writer, XBeach1DModelBase model)
        {
            writer.WriteLine(" ");
            writer.WriteLine("%%% {0} %%%", "Output variables");
            writer.WriteLine(" ");
            writer.WriteLine("outputformat = netcdf");

            if(model.DefaultGlobalOutputParameters.Any())
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Global output %");
                writer.WriteLine(" ");
                var globals = model.DefaultGlobalOutputParameters.ToArray();
                // The count comes before the names: two globals give "nglobalvar   = 2" followed
                // by one name per line.
                writer.WriteLine("nglobalvar   = " + globals.Length);
                foreach (var globalOutputParameter in globals)
                {
                    writer.WriteLine(globalOutputParameter);
                }
            }
            
            if(model.DefaultMeanOutputParameters.Any())
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Mean output %");
                writer.WriteLine(" ");
                var means = model.DefaultMeanOutputParameters.ToArray();
                writer.WriteLine("nmeanvar   = " + means.Length);
                foreach (var meanOutputParameter in means)
                {
                    writer.WriteLine(meanOutputParameter);
                }
            }

            // A single runup gauge is written only when a parameter named exactly "rugdepth"
            // exists, placed at the bathymetry's minimal x with y set to 0.
            if (model.Parameters.Any(p => p.Name == "rugdepth"))
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Runup gauges %");
                writer.WriteLine(" ");
                writer.WriteLine("nrugauge  = 1");
                writer.WriteLine("{0} 0", model.Bathymetry.XMinimal.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(" ");
            }
        }

        /// <summary>
        /// A constant level writes tideloc 0 and zs0. Otherwise rows of time, offshore level and
        /// back level go to tide.txt, and params.txt points to that file.
        /// </summary>
        private static void WriteTideInput(this XBeach1DModelBase model, StreamWriter paramsWriter, string path)
        {
            if (model.Tide.UseConstantWaterLevel)
            {
                paramsWriter.WriteLine("tideloc    = 0");
                paramsWriter.WriteLine("zs0        = {0}", model.Tide.WaterLevel.ToString("0.00####", CultureInfo.InvariantCulture));
                return;
            }

            // List of components:
            var timesVariable = model.Tide.Arguments.FirstOrDefault();
            var waterLevelsVariable = model.Tide.Components.FirstOrDefault();

            // Without times, water levels or any time values, nothing is written for the tide, not
            // even tideloc.
            if (timesVariable == null || waterLevelsVariable == null || timesVariable.Values.Count == 0)
            {
                return;
            }

            paramsWriter.WriteLine("tideloc    = 2");
            paramsWriter.WriteLine("zs0file    = tide.txt");

            using (var sw = new StreamWriter(Path.Combine(path, "tide.txt")))
            {
                double time = 0;
                double offshoreWaterLevel = 0;
                double backWaterLevel = 0;

                for (var i = 0; i < timesVariable.Values.Count; i++)
                {
                    time = (double) timesVariable.Values[i];
                    offshoreWaterLevel = (double) waterLevelsVariable.Values[i];
                    // The back boundary level is derived for each row from that row's offshore
                    // level.
                    backWaterLevel = GetBackWaterLevel(model.Tide, offshoreWaterLevel, model.Bathymetry);

                    sw.WriteLine("{0}   {1}   {2}", time,
                                 offshoreWaterLevel.ToString("0.00####", CultureInfo.InvariantCulture),
                                 backWaterLevel.ToString("0.00####", CultureInfo.InvariantCulture));
                }

                // After the loop, time holds the last time. If the series ends before the run
                // duration, the last levels are repeated at the duration, truncated to whole
                // seconds: times 0 and 1800 in a 3600 s run add a row at 3600.
                if (time < model.StopTime.Subtract(model.StartTime).TotalSeconds)
                {
                    sw.WriteLine("{0}   {1}   {2}",
                                 (int) model.StopTime.Subtract(model.StartTime).TotalSeconds,
                                 offshoreWaterLevel.ToString("0.00####", CultureInfo.InvariantCulture),
                                 backWaterLevel.ToString("0.00####", CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// For Dry, the level is half a metre below the last bed level, so a last z of 3.2 gives
        /// 2.7. Unknown boundary types throw NotSupportedException.
        /// </summary>
        private static double GetBackWaterLevel(XBeachTideBoundaryCondition tide, double offShoreWaterLevel, ITransect bathymetry)
        {
            switch (tide.BackBoundaryType)
            {
                case BackBoundaryType.Constant:
                    return tide.ConstantBackBoundaryWaterLevel;
                case BackBoundaryType.Dry:
                    return bathymetry.ZCoordinates.Last() - 0.5;
                case BackBoundaryType.VaryingWithOffShoreWaterLevel:
                    return offShoreWaterLevel;
                default:
                    throw new NotSupportedException("Boundary type is not known.");
            }
        }

        private static void WriteArrayFile(string path, IEnumerable<double> array)
        {
            using (var writer = new StreamWriter(path))
            {
                // All values go on a single line, each followed by a space, including the last. An
                // empty array writes an empty line.
                writer.WriteLine(array.Aggregate("", (current, number) =>
                    current + (number.ToString(CultureInfo.InvariantCulture) + " ")));
            }
        }
        #endregion // Input files

        #region Variables management

        private static void AddOutputVariable(XBeach1DModelBase model, string name, string tag, 
            IEnumerable<string> componentNames, bool addXDimension = true)
        {
            // Index 0 is the argument TimeSeries already has. globaly is added before globalx so
            // they sit at indices 1 and 2, which ClearOutputFunstionsList relies on.
            var function = new TimeSeries { Name = name };
            if (addXDimension)
            {
                function.Arguments.Add(new Variable<double>("globaly"));
                function.Arguments[1].SetValues(new[] { 0.0 }); // Only one (first) zg component must be active for this variable
                function.Arguments.Add(new Variable<double>("globalx"));
            }

            foreach (var componentName in componentNames)
            {
                function.Components.Add(new Variable<double>(componentName));
            }

            // The tag passed here is what GetOutputVariables matches by suffix and what
            // RemoveOutputVariable looks up.
            model.AddGridToOutputDataItems(function, name, tag);
        }

        private static void RemoveOutputVariable(ModelBase model, string tag)
        {
            // An unknown tag is ignored, so removing an output twice does nothing.
            var di = model.GetDataItemByTag(tag);
            if (di != null)
            {
                model.DataItems.Remove(di);
            }
        }
        #endregion // Variables management
    }
}
