/*
 * Extension methods for an XBeach 1D model. They fall into three groups. The first summarises wave
 * and tide input. The second looks up, adds and removes entries in the model's parameter list. The
 * third exports the model to an XBeach run directory and reads runup results back. WriteParamsTxt
 * drives the export: header, grouped parameters through WriteCategory (which can also embed wave
 * and tide input), fallback wave and tide sections, output paragraphs, then the grid, bed and
 * non-erodable layer files. Every writer appends rather than overwrites when the model's
 * OverWriteModelSetup is false. ExtractRelativeRunup must run before
 * ExtractRelativeZ2PercentRunup, which reads the RelativeRunup series that the first one builds.
 */
namespace DalreNix.Plugins.XBeach.Common.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using ObraZo.Functions;
    using ObraZo.Functions.Filters;
    using ObraZo.Functions.Generic;
    using ObraZo.Shell.Core.Workflow;
    using DalreNix.Plugins.MorphAn.Domain;
    using DalreNix.Plugins.MorphAn.Domain.Utils;
    using DalreNix.Plugins.XBeach.Common.Models.WaveInput;
    using log4net;
    using DalreNix.Plugins.XBeach.Common.Properties;

    /// <summary>
    /// The <see cref="XBeach1DModelBaseExtensions"/> defines a set of utility methods for the
    /// <see cref="XBeach1DModelBase"/>.
    /// </summary>
    public static class XBeach1DModelBaseExtensions
    {
        /// <summary>
        /// Used only by the two Z2% extraction methods, to warn when a time series is too short for
        /// runup statistics.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(XBeach1DModelBaseExtensions));

        /// <summary>
        /// Gets the wave height.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The wave height.</returns>
        public static double GetWaveHeight(this XBeach1DModelBase model)
        {
            // Any other kind of wave input is not inspected, so the method reports 0 for it, and
            // also for a list with no spectra.
            var waveInput = model.WaveInput as XBeachWaveInputList;
            if (waveInput == null)
            {
                return 0.0;
            }

            var retValue = 0.0;
            // This is a running maximum that starts at 0. Example: one spectrum with height 1.5
            // and one bimodal spectrum with heights 1.2 and 2.0 give 2.0. Negative heights can
            // never be returned.
            foreach (var spectrum in waveInput.SpectrumList)
            {
                if (spectrum.SignificantWaveHeight > retValue)
                {
                    retValue = spectrum.SignificantWaveHeight;
                }

                // The second height only counts for bimodal spectra. For any other mode
                // SignificantWaveHeight2 is ignored even when it is larger.
                if (spectrum.Mode == XBeachSpectrumMode.BiModal && spectrum.SignificantWaveHeight2 > retValue)
                {
                    retValue = spectrum.SignificantWaveHeight2;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Gets the peak period.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The peak period.</returns>
        public static double GetPeakPeriod(this XBeach1DModelBase model)
        {
            // Same rule as GetWaveHeight: 0 for any non-list wave input or an empty spectrum list.
            var waveInput = model.WaveInput as XBeachWaveInputList;
            if (waveInput == null)
            {
                return 0.0;
            }

            var retValue = 0.0;
            // Running maximum of the period over all spectra. Example: periods 8 and 12 (second
            // period 14, bimodal) give 14.
            foreach (var spectrum in waveInput.SpectrumList)
            {
                if (spectrum.WavePeriod > retValue)
                {
                    retValue = spectrum.WavePeriod;
                }

                if (spectrum.Mode == XBeachSpectrumMode.BiModal && spectrum.WavePeriod2 > retValue)
                {
                    retValue = spectrum.WavePeriod2;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Gets the water level.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The water level.</returns>
        public static double GetWaterLevel(this XBeach1DModelBase model)
        {
            // With a constant level the tide components are not consulted at all.
            if (model.Tide.UseConstantWaterLevel)
            {
                return model.Tide.WaterLevel;
            }
            // Otherwise the highest value of the first tide component is used. First requires at
            // least one component to exist, and an empty value array yields 0.
            var multiDimensionalArray = model.Tide.Components.First().Values;
            return (multiDimensionalArray.Count > 0) ? (double)multiDimensionalArray.MaxValue : 0.0;
        }

        /// <summary>
        /// Gets the output variables.
        /// </summary>
        /// <returns>The output variables.</returns>
        /// <param name="suffix">The suffix.</param>
        public static IEnumerable<IFunction> GetOutputVariables(this XBeach1DModelBase model, string suffix)
        {
            // Without an output store there are no functions to search, so an empty list is
            // returned instead of null.
            if (model.XBeachOutputNetCdfStore == null)
            {
                return new List<IFunction>();
            }

            string attributeName = "";
            string attributeValue = "";

            // Only "_global" and "_mean" map to an attribute filter. "_point" and any other suffix
            // leave both strings empty.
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
                case "_point":
                    attributeName = "";
                    attributeValue = "";
                    break;
                default:
                    break;
            }

            // An empty attribute name or value means no filter was chosen, and the result is an
            // empty list.
            if (attributeName == "" || attributeValue == "")
            {
                return new List<IFunction>();
            }

            // The Where is lazy, so the store's Functions are filtered when the caller enumerates
            // the result. The attribute must equal the string "true" exactly, including case.
            return model.XBeachOutputNetCdfStore.Functions.Where(f =>
                 f.Attributes.ContainsKey(attributeName) &&
                 f.Attributes[attributeName] == attributeValue);
        }

        /// <summary>
        /// Converts <see cref="DateTime"/> value to a double value of the seconds
        /// with respect to the start time of the model represented by.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public static double DateTime2Seconds(this ITimeDependentModel model, DateTime time)
        {
            // Example: a start of 00:00 and a time of 01:00 give 3600. Times before the start give
            // negative values.
            return (time - model.StartTime).TotalSeconds;
        }

        /// <summary>
        /// Converts double <param name="seconds"></param> into a <see cref="DateTime"/>
        /// value with respect to the start time of the specified <param name="model"></param>.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="seconds">The seconds.</param>
        /// <returns></returns>
        public static DateTime Seconds2DateTime(this ITimeDependentModel model, double seconds)
        {
            // Inverse of DateTime2Seconds, so a round trip returns the same instant up to floating
            // point precision.
            return model.StartTime.AddSeconds(seconds);
        }

        /// <summary>
        /// Gets a new list of components, where invalid timesteps are deleted. The invalid steps are for example used by XBeach
        /// to fill areas where there are no actual output values for this timestep.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="function">The function.</param>
        /// <param name="componentNames">The component names.</param>
        /// <param name="times">A list that will contain the time values after execution.</param>
        /// <param name="valueLists">List of lists that will contain the value lists for the associated component names</param>
        /// <param name="filter">An optional variable value filter</param>
        public static void GetFunctionValues(this XBeach1DModelBase model, IFunction function, IList<string> componentNames,
                                             ICollection<double> times, IList<List<double>> valueLists, VariableValueFilter<double> filter = null)
        {
            // Positions in this array index every component array below. Each component must
            // therefore hold at least as many values as there are dates.
            var dates = GetArgumentByName(function, "Time").GetValues<DateTime>().ToArray();

            // if a requested component name not found return empty lists
            if (componentNames.Any(n => !function.Components.Any(c => c.Name == n)))
            {
                // Returning here adds nothing to times or valueLists. Callers that pass fresh
                // lists get empty lists back.
                return;
            }

            // One array per requested name, in the order of componentNames. The optional filter is
            // applied to every component alike.
            var values = componentNames.Select(name => GetComponentValues(function, name, filter).ToArray()).ToList();

            // Each date position is checked against every component independently.
            for (int i = 0; i < dates.Length; i++)
            {
                var hasValues = false;
                for (int j = 0; j < values.Count; j++)
                {
                    var value = values[j];
                    // A value at or above 1e35 is skipped, and so is NaN, because the negated
                    // comparison is true for NaN. A date equal to DateTime.MaxValue is skipped as
                    // well.
                    if(!(value[i] < 1e35) || dates[i] == DateTime.MaxValue)
                    {
                        continue; // ignore invalid output steps
                    }

                    // The time is added once per date, and only when at least one component is
                    // valid there. If one component is invalid while another is valid, their value
                    // lists end up with different lengths. Callers compare the counts for that
                    // reason.
                    if (!hasValues)
                    {
                        times.Add(DateTime2Seconds(model, dates[i]));
                        hasValues = true;
                    }
                    // Position j in valueLists matches position j in componentNames, so valueLists
                    // must hold at least as many lists as names were requested.
                    valueLists.ElementAt(j).Add(value[i]);
                }
            }
        }

        private static IVariable GetArgumentByName(IFunction function, string name)
        {
            // Returns null when the function has no argument with that exact name.
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private static IEnumerable<double> GetComponentValues(IFunction function, string componentName, VariableValueFilter<double> filter = null)
        {
            // Returns null for an unknown name. GetFunctionValues checks all names beforehand, so
            // it never receives this null.
            var component = function.Components.FirstOrDefault(c => c.Name == componentName);
            if (component == null)
            {
                return null;
            }

            // ToArray materialises the values once, so the caller can index them repeatedly.
            return filter != null ? component.GetValues<double>(filter).ToArray() : component.GetValues<double>().ToArray();
        }

        public static XBeachModelParameter<T> AddParameter<T>(this XBeach1DModelBase model,
                                                              IEnumerable<IXBeachModelParameter> possibleParameters,
                                                              string name, T value, bool isFixed)
        {
            // The name is matched without regard to case against the catalogue of possible
            // parameters. An unknown name returns null and leaves the model unchanged.
            var cp = possibleParameters.FirstOrDefault(p => p.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if(cp == null)
            {
                return null;
            }
            // Category, description, canonical name and units come from the catalogue entry. Only
            // the value and the fixed flag come from the caller.
            var p = new XBeachModelParameter<T>
                        {
                            Category = cp.Category,
                            Description = cp.Description,
                            Name = cp.Name,
                            IsFixed = isFixed,
                            Value = value,
                            Units = cp.Units
                        };
            model.Parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Used by GetGroupedParameters to add derived entries to a working copy. Entries are
        /// always marked fixed, and unknown names are silently ignored.
        /// </summary>
        private static void AddParameter<T>(ICollection<IXBeachModelParameter> currentParameters,
                                            IEnumerable<IXBeachModelParameter> possibleParameters,
                                            string name, T value)
        {
            var cp = possibleParameters.FirstOrDefault(p => p.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (cp == null)
            {
                return;
            }
            var p = new XBeachModelParameter<T>
            {
                Category = cp.Category,
                Description = cp.Description,
                Name = cp.Name,
                IsFixed = true,
                Value = value,
                Units = cp.Units
            };
            currentParameters.Add(p);
        }

        public static void RemoveParameter(this XBeach1DModelBase model, string name)
        {
            // Matching ignores case, and only the first match is removed.
            var p = model.Parameters.FirstOrDefault(par => par.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (p != null)
            {
                model.Parameters.Remove(p);
            }
        }

        public static T GetParameterValue<T>(this XBeach1DModelBase model, string name)
        {
            // Throws through GetParameter when the name is missing or the stored value type is not
            // T.
            return model.GetParameter<T>(name).Value;
        }

        public static XBeachModelParameter<T> GetParameter<T>(this XBeach1DModelBase model, string name)
        {
            XBeachModelParameter<T> parameter;
            if(!model.HasParameter(name, out parameter))
            {
                // This one exception covers both a missing name and a parameter whose value type
                // differs from T.
                throw new InvalidCastException(Resources.XBeach1DModelBaseExtensions_GetParameter_Parameter_of_specified_type_with_specified_tag_was_not_found);
            }
            return parameter;
        }

        public static bool HasParameter(this XBeach1DModelBase model, string name)
        {
            // The name match is exact and case-sensitive, unlike AddParameter and RemoveParameter.
            return model.Parameters.Any(p => p.Name == name);
        }

        public static bool HasParameter<T>(this XBeach1DModelBase model, string name, out XBeachModelParameter<T> parameter)
        {
            var p = model.Parameters.FirstOrDefault(par => par.Name == name);
            // The stored type must equal T exactly. Example: an int parameter requested as double
            // gives false and a null out value.
            var hasParameter = p != null && p.Type == typeof(T);
            parameter = (hasParameter) ? (XBeachModelParameter<T>)p : null;
            return hasParameter;
        }

        public static void WriteParamsTxt(this XBeach1DModelBase model, string path = null)
        {
            // A null or empty path falls back to the model's working directory.
            if (string.IsNullOrEmpty(path))
            {
                path = model.ExplicitWorkingDirectory;
            }

            // Called before any file under path is opened for writing.
            XBeach1DModelBaseHelper.CheckOutputDir(path);

            // The second argument is the append flag. When OverWriteModelSetup is false, a new
            // params.txt is appended to any existing one.
            using (var paramsWriter = new StreamWriter(Path.Combine(path, "params.txt"), !model.OverWriteModelSetup))
            {
                WriteParamsHeader(paramsWriter);

                // ToArray makes the grouping run once, because the groups are both written and
                // searched below.
                var groupedParameters = GetGroupedParameters(model).ToArray();

                // write params file
                foreach (var category in groupedParameters)
                {
                    // A wave-spectrum or tide category also writes its boundary input inline,
                    // right after its parameters.
                    WriteCategory(model, paramsWriter, category, path);
                }

                // Write wave-spectrum boundary condition parameters to append to the end of the params file,
                //  if they weren't already added (but they should always be there).
                if(!groupedParameters.Any(c => c.Key.StartsWith("Wave-spectrum boundary condition parameters")))
                {
                    // Fallback for when no category carries the wave-spectrum prefix, so the wave
                    // input is still written exactly once.
                    model.WaveInput.WriteInputFile(model, paramsWriter, path);
                }

                if (!groupedParameters.Any(c => c.Key.StartsWith("Tide boundary conditions")))
                {
                    // Fallback tide section with its own heading, used only when no parameter
                    // category already produced it.
                    paramsWriter.WriteLine(" ");
                    paramsWriter.WriteLine("%%% Tide boundary conditions %%%");
                    paramsWriter.WriteLine(" ");
                    model.WriteTideInput(paramsWriter, path);
                }

                // Output variables always come after every parameter and boundary section.
                WriteOutputParagraphs(paramsWriter, model, path);
            }

            // Write files
            WriteArrayFile(Path.Combine(path, "x.grd"), model.Bathymetry.XCoordinates, model.OverWriteModelSetup);
            // A 1D model has no cross-shore y, so y.grd holds one zero for each x coordinate.
            WriteArrayFile(Path.Combine(path, "y.grd"), new double[model.Bathymetry.XCoordinates.Length], model.OverWriteModelSetup);
            WriteArrayFile(Path.Combine(path, "bed.dep"), model.Bathymetry.ZCoordinates, model.OverWriteModelSetup);

            // Same condition as the struct branch in GetGroupedParameters, so nelayer.dep exists
            // exactly when params.txt refers to it.
            if (model.Structure != null && model.Structure.NumPoints > 1)
            {
                WriteNonErodableLayer(path, model);
            }
        }

        private static void WriteParamsHeader(StreamWriter writer)
        {
            writer.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
            writer.WriteLine("%%% XBeach parameter settings input file                                     %%%");
            writer.WriteLine("%%%                                                                          %%%");
            // The stamp uses the current local time, so params.txt differs between runs made at
            // different seconds.
            writer.WriteLine("%%% date:     " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "                                           %%%");
            writer.WriteLine("%%% DalreNix XBeach plugin                                                %%%");
            writer.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
            writer.WriteLine(" ");
        }

        /// <summary>
        /// Gets the list of parameters to write out to params.txt, grouped by category.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The parameter list, grouped by <see cref="IXBeachModelParameter.Category"/></returns>
        private static IEnumerable<IGrouping<string, IXBeachModelParameter>> GetGroupedParameters(XBeach1DModelBase model)
        {
            // A copy is used, so the derived entries below are written to params.txt but never
            // added to model.Parameters.
            List<IXBeachModelParameter> currentParameters = model.Parameters.ToList();
            var possibleParameters = XBeach1DModelBaseHelper.GetPossibleParameters().ToArray();

            // start calcualting out explicit parameters
            double simDuration = (model.StopTime - model.StartTime).TotalSeconds;

            // Derived entries are appended after the model's own entries. GroupBy keeps the order
            // of first appearance, so categories are written in the order their first parameter
            // appears.
            AddParameter(currentParameters, possibleParameters, "xfile", "x.grd");
            AddParameter(currentParameters, possibleParameters, "yfile", "y.grd");
            AddParameter(currentParameters, possibleParameters, "vardx", true);
            // XBeach counts cells rather than points. Example: a transect of 101 points gives nx
            // 100.
            AddParameter(currentParameters, possibleParameters, "nx", model.Bathymetry.NumPoints - 1);
            AddParameter(currentParameters, possibleParameters, "ny", 0);
            AddParameter(currentParameters, possibleParameters, "depfile", "bed.dep");
            AddParameter(currentParameters, possibleParameters, "posdwn", -1);

            // The structure branch sets struct to 1, because Structure is non-null here, and names
            // the layer file. Otherwise struct is 0 and no layer file is referenced.
            if (model.Structure != null && model.Structure.NumPoints > 1)
            {
                AddParameter(currentParameters, possibleParameters, "struct", model.Structure == null ? 0 : 1);
                AddParameter(currentParameters, possibleParameters, "ne_layer", "nelayer.dep");
            }
            else
            {
                AddParameter(currentParameters, possibleParameters, "struct", 0);
            }

            // Times are seconds from the model start, so tstart is 0 and tstop is the run length.
            // Example: a 6 hour run gives tstop 21600.
            AddParameter(currentParameters, possibleParameters, "tstart", 0.0);
            AddParameter(currentParameters, possibleParameters, "tstop", simDuration);
            // An output interval longer than the run is capped. Example: a 3600 s run with a 7200
            // s global step gives tintg 3600.
            AddParameter(currentParameters, possibleParameters, "tintg", Math.Min(simDuration, model.OutputTimeStepGlobal.TotalSeconds));
            AddParameter(currentParameters, possibleParameters, "tintp", Math.Min(simDuration, model.OutputTimeStepPoint.TotalSeconds));
            // Mean timing parameters are added only when mean variables are requested.
            if (model.MeanOutputParameters.Any())
            {
                if (model.OutputTimeStepsMean == null || !model.OutputTimeStepsMean.Any())
                {
                    // With no explicit mean times, a fixed interval capped at the run length is
                    // used.
                    AddParameter(currentParameters, possibleParameters, "tintm", Math.Min(simDuration, model.OutputTimeStepMean.TotalSeconds));
                }
                else
                {
                    // With explicit mean times, XBeach reads them from tsmean.list.
                    // WriteOutputParagraphs writes that file under the same condition.
                    AddParameter(currentParameters, possibleParameters, "tsmean", "tsmean.list");
                }
            }

            // end calculating out explicit parameters

            // write standard paramaters
            return currentParameters.GroupBy(p => p.Category);
        }

        /// <summary>
        /// Writes a category heading followed by one "name = value" line per parameter.
        /// </summary>
        private static void WriteCategory(XBeach1DModelBase model, StreamWriter writer, IGrouping<string, IXBeachModelParameter> category, string exportPath)
        {
            writer.WriteLine(" ");
            writer.WriteLine("%%% {0} %%%", category.Key);
            writer.WriteLine(" ");

            foreach (var parameter in category)
            {
                // Dispatch on the value type. Parameters of any type other than string, double,
                // bool or int are not written.
                var parString = parameter as XBeachModelParameter<string>;
                if(parString != null)
                {
                    writer.WriteLine("{0}   = {1}", parameter.Name, parString.Value);
                    continue;
                }
                var parDouble = parameter as XBeachModelParameter<double>;
                if(parDouble != null)
                {
                    // The invariant culture keeps a dot as decimal separator. Up to six decimals
                    // are kept: 2.0 gives "2" and 0.1234567 gives "0.123457".
                    writer.WriteLine("{0}   = {1}", parameter.Name,
                        parDouble.Value.ToString("0.######", CultureInfo.InvariantCulture));
                    continue;
                }
                var parBool = parameter as XBeachModelParameter<bool>;
                if(parBool != null)
                {
                    // XBeach expects booleans as 1 or 0.
                    writer.WriteLine("{0}   = {1}", parameter.Name, parBool.Value ? "1" : "0");
                    continue;
                }
                var parInt = parameter as XBeachModelParameter<int>;
                if(parInt != null)
                {
                    writer.WriteLine("{0}   = {1}", parameter.Name, parInt.Value);
                    continue;
                }
            }

            // The wave data follows the category's own parameters. WriteParamsTxt skips its
            // fallback when a category matched this prefix.
            if (category.Key.StartsWith("Wave-spectrum"))
            {
                model.WaveInput.WriteInputFile(model, writer, exportPath);
            }

            // Tide input is written after the category's parameters, mirroring the fallback in
            // WriteParamsTxt.
            if (category.Key.StartsWith("Tide boundary conditions"))
            {
                model.WriteTideInput(writer, exportPath);
            }
        }

        /// <summary>
        /// Write the tide input. If the Tide is not UseConstantWaterLevel, two new uncoupled files will need to be created
        /// in the XBeach directory: A 2-3 column file containing the timestep, offshore value and negshore value if
        /// <see cref="XBeachTideBoundaryCondition.IsVariationRelativelyOffshore"/>. In this case, these are for example calculated offshore values
        /// from the coupled wave model and the overlapping region varying offshore optimizer variable respectively.
        /// </summary>
        private static void WriteTideInput(this XBeach1DModelBase model, StreamWriter paramsWriter, string path)
        {
            if (model.Tide.UseConstantWaterLevel)
            {
                // Write as usual
                paramsWriter.WriteLine("tideloc    = 0");
                // The format keeps at least two decimals: 1 gives "1.00" and 0.1234567 gives
                // "0.123457".
                paramsWriter.WriteLine("zs0        = {0}", model.Tide.WaterLevel.ToString("0.00####", CultureInfo.InvariantCulture));
            }
            else
            {
                // The first argument provides the times in seconds, and the first component
                // provides the offshore levels.
                var indepVar = model.Tide.Arguments.FirstOrDefault();
                var depVar = model.Tide.Components.FirstOrDefault();


                // Without tide data the method returns before writing any tideloc line, so
                // params.txt then has no tide settings.
                if (indepVar == null || depVar == null || indepVar.Values.Count == 0)
                {
                    return;
                }

                // tideloc 2 tells XBeach to expect an offshore and a back-boundary column in the
                // file named by zs0file.
                paramsWriter.WriteLine("tideloc    = 2");
                paramsWriter.WriteLine("zs0file    = tide.txt");

                // Follows the same append rule as params.txt.
                using (var writer = new StreamWriter(Path.Combine(path, "tide.txt"), !model.OverWriteModelSetup))
                {
                    double time = 0;
                    double offShoreValue = 0;
                    double backValue = 0;
                    // One row per tide time: time, offshore level, back-boundary level. Each value
                    // is cast to double.
                    for (int i = 0; i < indepVar.Values.Count; i++)
                    {
                        time = (double)indepVar.Values[i];
                        offShoreValue = (double) depVar.Values[i];
                        // The back level is derived per row, so a varying back boundary tracks the
                        // offshore value.
                        backValue = GetBackWaterLevel(model.Tide, offShoreValue, model.Bathymetry);
                        writer.WriteLine("{0}   {1}   {2}", time.ToString(CultureInfo.InvariantCulture), offShoreValue.ToString("0.00####", CultureInfo.InvariantCulture),
                                         backValue.ToString("0.00####", CultureInfo.InvariantCulture));
                    }

                    // XBeach crashes when it reads a tide file where the timeseries ends at time < flow.tstop
                    if (time < (model.StopTime - model.StartTime).TotalSeconds)
                    {
                        // Repeats the last levels at the run end, truncated to whole seconds.
                        // Example: a series ending at 3000 s in a 3600 s run gets an extra row at
                        // 3600 with the final levels.
                        writer.WriteLine("{0}   {1}   {2}", (int)(model.StopTime - model.StartTime).TotalSeconds,
                                         offShoreValue.ToString("0.00####", CultureInfo.InvariantCulture),
                                         backValue.ToString("0.00####", CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        private static double GetBackWaterLevel(XBeachTideBoundaryCondition tide, double offShoreWaterLevel, ITransect bathymetry)
        {
            // Chooses the landward boundary level from the tide's back-boundary setting.
            switch (tide.BackBoundaryType)
            {
                case BackBoundaryType.Constant:
                    return tide.ConstantBackBoundaryWaterLevel;
                case BackBoundaryType.Dry:
                    // Half a metre below the last bed point of the transect. Example: a final bed
                    // level of 5.0 gives 4.5.
                    return bathymetry.ZCoordinates.Last() - 0.5;
                case BackBoundaryType.VaryingWithOffShoreWaterLevel:
                    return offShoreWaterLevel;
                default:
                    // Any other setting yields NaN, which is then written into tide.txt.
                    return Double.NaN;
            }
        }

        /// <summary>
        /// Always writes the NetCDF output format line. The global, mean, point and runup sections
        /// follow only when they have content.
        /// </summary>
        private static void WriteOutputParagraphs(StreamWriter writer, XBeach1DModelBase model, string path)
        {
            writer.WriteLine(" ");
            writer.WriteLine("%%% {0} %%%", "Output variables");
            writer.WriteLine(" ");
            writer.WriteLine("outputformat = netcdf");

            // The list is filtered by GetOutputParameters, so structdept can disappear when struct
            // is not enabled.
            string[] outputParameters = GetOutputParameters(model, model.GlobalOutputParameters);
            if (outputParameters.Any())
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Global output %");
                writer.WriteLine(" ");
                // The count line must match the number of names that follow, one name per line.
                writer.WriteLine("nglobalvar   = " + outputParameters.Length);
                foreach (string parameterName in outputParameters)
                {
                    writer.WriteLine(parameterName);
                }
            }

            outputParameters = GetOutputParameters(model, model.MeanOutputParameters);
            if (outputParameters.Any())
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Mean output %");
                writer.WriteLine(" ");

                var outputList = outputParameters.ToArray();
                writer.WriteLine("nmeanvar   = " + outputList.Length);
                foreach (string parameterName in outputList)
                {
                    writer.WriteLine(parameterName);
                }

                // tsmean.list is written only when explicit mean times exist, matching the tsmean
                // parameter set in GetGroupedParameters.
                if (model.OutputTimeStepsMean != null && model.OutputTimeStepsMean.Any())
                {
                    using (var paramsWriter = new StreamWriter(Path.Combine(path, "tsmean.list"), !model.OverWriteModelSetup))
                    {
                        // Times are written as seconds from the start with up to two decimals.
                        // Example: 90.5 s gives "90.5" and 120 s gives "120".
                        foreach (double outputTime in model.OutputTimeStepsMean.Select(t => (t - model.StartTime).TotalSeconds))
                        {
                            paramsWriter.WriteLine(outputTime.ToString("0.##", CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            outputParameters = GetOutputParameters(model, model.PointOutputParameters);
            // The point section needs both variables and locations. Otherwise it is left out
            // entirely.
            if (outputParameters.Any() && model.PointOutputLocations.Any())
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Point output %");
                writer.WriteLine(" ");

                var outPoints = model.PointOutputLocations.ToArray();
                writer.WriteLine("npoints    = " + outPoints.Length);
                // Each location is a cross-shore x with y fixed at 0, because the model is 1D.
                foreach (var xLoc in model.PointOutputLocations)
                {
                    writer.WriteLine("{0} {1}", xLoc.ToString("0.######", CultureInfo.InvariantCulture), 0);
                }

                writer.WriteLine(" ");

                var outputList = outputParameters.ToArray();
                writer.WriteLine("npointvar   = " + outputList.Length);
                foreach (string parameterName in outputList)
                {
                    writer.WriteLine(parameterName);
                }
            }

            // A single runup gauge is written when a parameter named exactly rugdepth exists.
            if (model.Parameters.Any(p => p.Name == "rugdepth"))
            {
                writer.WriteLine(" ");
                writer.WriteLine("% Runup gauges %");
                writer.WriteLine(" ");
                writer.WriteLine("nrugauge  = 1");
                // The gauge is placed at the transect's minimal x, with y 0.
                writer.WriteLine("{0} 0", model.Bathymetry.XMinimal.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(" ");
            }
        }

        private static string[] GetOutputParameters(XBeach1DModelBase model, IEnumerable<string> parameterList)
        {
            var structIsEnabled = new XBeachModelParameter<bool> { Value = false };
            // Only the model's own parameters are checked, and struct must be stored as a bool.
            // The int struct derived in GetGroupedParameters is not seen here.
            if (!model.HasParameter("struct", out structIsEnabled) || !structIsEnabled.Value)
            {
                // Without an enabled struct flag, structdept is removed from the requested
                // variables.
                return parameterList.Except(new[] { "structdept" }).ToArray();
            }

            return parameterList.ToArray();
        }

        private static void WriteArrayFile(string path, IEnumerable<double> array, bool overwrite)
        {
            // write files
            using (var writer = new StreamWriter(path, !overwrite))
            {
                // All values go on one line, each followed by a space, in invariant culture.
                // Example: 0, 1.5 and 3 give "0 1.5 3 ".
                writer.WriteLine(array.Aggregate("", (current, number) =>
                    {
                        return current + number.ToString(CultureInfo.InvariantCulture) + " ";
                    }));
            }
        }

        private static void WriteNonErodableLayer(string path, XBeach1DModelBase model)
        {
            var ne_zcoords = new List<double>();
            foreach (TransectCoordinate coordinate in model.Bathymetry.CrossShoreGeometry)
            {
                // Structure height at each bathymetry x. NaN means the structure does not cover
                // that x.
                double structureZ = model.Structure.InterpolateZ(coordinate.X);

                // The layer thickness is bed minus structure, floored at 0. Example: bed 3.0 over
                // structure 1.2 gives 1.8, and a structure above the bed gives 0. Where NaN is
                // returned, 30.0 is written.
                ne_zcoords.Add(double.IsNaN(structureZ) ? 30.0 : Math.Max(0.0, coordinate.Z - structureZ));
            }

            // Written to the file named by the ne_layer parameter, and follows the same append
            // rule.
            WriteArrayFile(Path.Combine(path, "nelayer.dep"), ne_zcoords, model.OverWriteModelSetup);
        }

        /// <summary>
        /// Extracts the relative runup.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void ExtractRelativeRunup(this XBeach1DModelBase model)
        {
            // Without a runup gauge any previous relative runup is dropped, so later steps see
            // null.
            if (model.RunupGauge == null)
            {
                model.RunupOutput.RelativeRunup = null;
                return;
            }
            var valueList = new List<double>();
            var dateList = new List<double>();
            var xList = new List<double>();

            // zs values go to valueList and xz values go to xList, in the order of the name array.
            // Times land in dateList as seconds from the start.
            model.GetFunctionValues(model.RunupGauge, new[] { "zs", "xz" }, dateList, new[] { valueList, xList });

            // check data integrity
            if (dateList.Count != valueList.Count || xList.Count != valueList.Count || dateList.Count == 0)
            {
                // GetFunctionValues can skip a component at a date where another is valid. Unequal
                // counts or no data leave no relative runup at all.
                model.RunupOutput.RelativeRunup = null;
                return;
            }

            // convert / add the Y (relative Z) value
            // subtract the corresponding Y value from the tide input function in time
            var yValues = new double[valueList.Count];
            // Each runup level becomes relative by subtracting the still water level at the same
            // time.
            for (int i = 0; i < valueList.Count; i++)
            {
                // The tide's first argument is filtered by the same seconds-from-start value taken
                // from dateList.
                yValues[i] = valueList[i] - (model.Tide.UseConstantWaterLevel ? model.Tide.WaterLevel : model.Tide.Evaluate<double>(new VariableValueFilter<double>(model.Tide.Arguments[0], dateList[i])));
            }

            // create a new function that will include all the gathered data
            model.RunupOutput.RelativeRunup = new TimeSeries { Name = "Relative runup" };
            // The component order matters: index 0 holds x and index 1 holds zs, as filled below.
            model.RunupOutput.RelativeRunup.Components.Add(new Variable<double>("x"));
            model.RunupOutput.RelativeRunup.Components.Add(new Variable<double>("zs"));

            // fill the arguments
            GetArgumentByName(model.RunupOutput.RelativeRunup, "Time").SetValues(
                dateList.Select(t => model.Seconds2DateTime(t)));

            // fill the components
            model.RunupOutput.RelativeRunup.Components[0].SetValues(xList);
            // The series relies on an argument named Time, which receives the dates converted back
            // from seconds.
            model.RunupOutput.RelativeRunup.Components[1].SetValues(yValues);


        }

        public static void ExtractRelativeZ2PercentRunup(this XBeach1DModelBase model)
        {
            // extract missing properties
            if (model.RunupOutput == null || model.RunupOutput.RelativeRunup == null)
            {
                // An existing relative Z2% series is emptied so it does not show results from an
                // earlier run.
                if(model.RunupOutput != null && model.RunupOutput.Z2PercentRunupRelative != null)
                {
                    model.RunupOutput.Z2PercentRunupRelative.Clear();
                }
                return;
            }

            var yList = new List<double>();
            var xList = new List<double>();
            // Reads back the zs component of the relative series. xList receives times in seconds
            // and yList the levels.
            model.GetFunctionValues(model.RunupOutput.RelativeRunup, new[] { "zs" }, xList, new[] { yList });

            // The series is replaced before the length check, so a series that is too short leaves
            // an empty result.
            model.RunupOutput.Z2PercentRunupRelative = new TimeSeries { Name = "Z2% runup" };
            model.RunupOutput.Z2PercentRunupRelative.Components.Add(new Variable<double>("z2% (relative)"));

            // check period if long enough to be able to statistically compute runup
            // minima for 150 * peak period, and above 75 * peak period
            double meanPeriod = model.GetMeanPeriod();
            // Example: a mean period of 10 s gives windows of at most 1500 s and requires at least
            // 750 s of data. A mean period of 0 makes minPeriod 0 and defaultPeriod 0, so no
            // windows are computed.
            double defaultPeriod = 150 * meanPeriod;
            double minPeriod = 75 * meanPeriod;
            // The span from the earliest to the latest time is compared with the minimum length
            // below. It needs at least one value.
            double timeLength = xList.Max() - xList.Min();
            if (timeLength < minPeriod)
            {
                Log.Warn(Resources.XBeach1DModelBaseExtensions_Time_series_is_not_long_enough_to_compute_runup_statistics);
                return;
            }

            // NOTE: we iterate over indexes instead of using xList values directly to prevent float/double conversion issues
            var dr2Indexes = new List<DateTime>();
            var r2Values = new List<double>();
            // The windowed statistics fill the two lists, which then become the series' time
            // argument and its only component.
            Calculatez2PercentRunupPerPeriod(model, timeLength, xList.ToArray(), yList.ToArray(), dr2Indexes, r2Values, defaultPeriod, meanPeriod);

            // Set R2 TimeSeries out of indexes and values
            GetArgumentByName(model.RunupOutput.Z2PercentRunupRelative, "Time").SetValues(dr2Indexes);
            model.RunupOutput.Z2PercentRunupRelative.Components[0].SetValues(r2Values);
        }

        /// <summary>
        /// Same procedure as ExtractRelativeZ2PercentRunup, but it uses absolute zs from the runup
        /// gauge instead of the relative series.
        /// </summary>
        public static void ExtractZ2PercentRunup(this XBeach1DModelBase model)
        {
            // extract missing properties
            if (model.RunupGauge == null)
            {
                if (model.RunupOutput != null && model.RunupOutput.Z2PercentRunup != null)
                {
                    // Clears the earlier absolute Z2% result when there is no gauge.
                    model.RunupOutput.Z2PercentRunup.Clear();
                }
                return;
            }

            var yList = new List<double>();
            var xList = new List<double>();
            // No tide is subtracted here, so the statistics use absolute water levels.
            model.GetFunctionValues(model.RunupGauge, new[] { "zs" }, xList, new[] { yList });

            model.RunupOutput.Z2PercentRunup = new TimeSeries { Name = "Z2% runup" };
            model.RunupOutput.Z2PercentRunup.Components.Add(new Variable<double>("z2%"));

            // check period if long enough to be able to statistically compute runup
            // minima for 150 * peak period, and above 75 * peak period
            double meanPeriod = model.GetMeanPeriod();
            double defaultPeriod = 150 * meanPeriod;
            double minPeriod = 75 * meanPeriod;
            // With no valid samples the span is 0, which fails the length check for any positive
            // mean period.
            double timeLength = xList.Count > 0 ? xList.Max() - xList.Min() : 0.0;
            if (timeLength < minPeriod)
            {
                Log.Warn(Resources.XBeach1DModelBaseExtensions_Time_series_is_not_long_enough_to_compute_runup_statistics);
                return;
            }

            // NOTE: we iterate over indexes instead of using xList values directly to prevent float/double conversion issues
            var dr2Indexes = new List<DateTime>();
            var r2Values = new List<double>();
            // Receives the same window length and mean period rule as the relative variant.
            Calculatez2PercentRunupPerPeriod(model, timeLength, xList.ToArray(), yList.ToArray(), dr2Indexes, r2Values, defaultPeriod, meanPeriod);

            // Set R2 TimeSeries out of indexes and values
            GetArgumentByName(model.RunupOutput.Z2PercentRunup, "Time").SetValues(dr2Indexes);
            model.RunupOutput.Z2PercentRunup.Components[0].SetValues(r2Values);
        }

        public static double GetMeanPeriod(this XBeach1DModelBase model)
        {
            // The cast requires the wave input to be an XBeachWaveInputList. The result is the
            // mean of one chosen period per spectrum.
            var spectrumList = ((XBeachWaveInputList) model.WaveInput).SpectrumList.ToArray();
            return spectrumList.Sum(spectrum =>
            {
                // WavePeriod2 is used when the mode is not the enum's default value and is either
                // not bimodal or bimodal with the first height not larger than the second.
                // Otherwise WavePeriod is used. Example: chosen periods 8 and 12 average to 10.
                if (spectrum.Mode != default(XBeachSpectrumMode) &&
                    (spectrum.Mode != XBeachSpectrumMode.BiModal || !(spectrum.SignificantWaveHeight > spectrum.SignificantWaveHeight2)))
                {
                    return spectrum.WavePeriod2 / spectrumList.Length;
                }
                return spectrum.WavePeriod / spectrumList.Length;
            });
        }

        private static void Calculatez2PercentRunupPerPeriod(XBeach1DModelBase model, double timeLength, double[] times, double[] zValues, List<DateTime> tR2, List<double> zR2, double defaultPeriod, double meanPeriod)
        {
            // A zero, negative or NaN window length produces no windows and no values.
            if (!(defaultPeriod > 0))
            {
                return;
            }
            // The number of windows is the ceiling of span over window length. Example: 3600 s
            // with 1500 s gives 2.4, so 3 windows of 1200 s each. A span of exactly 3000 s gives 2
            // windows of 1500 s.
            double runs = (timeLength/defaultPeriod);
            double floor = Math.Floor(timeLength / defaultPeriod);
            if (runs - floor > 0)
            {
                floor++;
            }

            // Windows start at the first sample time. The last sample, at the end of the series, is
            // excluded because the upper bound is exclusive.
            double defaultTimeLength = timeLength / floor;
            // Windows are laid out from the earliest time in the array.
            double startTime = times.Min();
            for (int i = 0; i < floor; i++)
            {
                // Window bounds are computed from the start plus whole multiples, so they tile the
                // span without gaps.
                double startPeriod = startTime + i*defaultTimeLength;
                double endPeriod = startTime + i*defaultTimeLength + defaultTimeLength;

                // Each result is stamped at its window midpoint. Example: a window from 0 to 1200
                // s is stamped at 600 s after the model start.
                tR2.Add(model.Seconds2DateTime((startPeriod + endPeriod)/2));

                var zPeriodValues = new List<double>();
                var tPeriodValues = new List<double>();
                for (int j = 0; j < times.Length; j++)
                {
                    var time = times[j];
                    // The lower bound is inclusive and the upper bound exclusive, so no sample
                    // falls into two windows.
                    if (time >= startPeriod && time < endPeriod)
                    {
                        tPeriodValues.Add(time);
                        zPeriodValues.Add((zValues[j]));
                    }
                }

                // One exceedance value per window, computed from that window's samples and the
                // mean period, so tR2 and zR2 stay the same length.
                zR2.Add(XBeachHelper.CalculateExceedenceStatistics(tPeriodValues.ToArray(),
                                                                   zPeriodValues.ToArray(),
                                                                   meanPeriod));

            }
        }
    }
}
