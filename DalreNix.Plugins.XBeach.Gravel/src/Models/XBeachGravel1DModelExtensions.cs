/*
 * Extension methods that convert between DateTime and seconds since the model start, read summary
 * wave and water-level values from the model inputs, and write runup results into
 * model.RunupOutput. ExtractRelativeRunup reads the gauge's zs and xz through GetFunctionValues,
 * subtracts the tide level at each time and stores the result as RelativeRunup.
 * ExtractRelativeZ2PercentRunup reads that series back, so it has to run afterwards. Both z2%
 * methods cut their record into equal blocks of about 150 mean periods. They ask
 * XBeachGravelHelper for a 2% exceedance level per block and label each value with the block's
 * midpoint time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Shell.Core.Workflow;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using log4net;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    /// <summary>
    /// Provides helper methods for creating XBeach models.
    /// </summary>
    public static class XBeachGravel1DModelExtensions
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(XBeachGravel1DModelExtensions));

        /// <summary>
        /// Gives the seconds elapsed since model.StartTime, negative for earlier times; with a
        /// 10:00 start, 10:01:30 gives 90. GetFunctionValues uses it, so all runup times share this
        /// seconds axis.
        /// </summary>
        public static double DateTime2Seconds(this ITimeDependentModel model, DateTime time)
        {
            return (time - model.StartTime).TotalSeconds;
        }

        public static DateTime Seconds2DateTime(this ITimeDependentModel model, double seconds)
        {
            return model.StartTime.AddSeconds(seconds);
        }

        /// <summary>
        /// Returns the largest significant wave height over all spectra, counting the second peak's
        /// height only for dual-peak spectra. For example, heights 1.2 and 1.5 in one dual-peak
        /// spectrum give 1.5. Without a spectrum list, or with an empty one, it returns 0.
        /// </summary>
        public static double GetWaveHeight(this XBeachGravel1DModel model)
        {
            if (model.WaveInput != null && model.WaveInput is XBeachWaveInputList)
            {
                var waveInput = (model.WaveInput as XBeachWaveInputList);
                double hM0 = 0.0;
                foreach (var spectrum in waveInput.SpectrumList)
                {
                    if (spectrum.SignificantWaveHeight > hM0)
                    {
                        hM0 = spectrum.SignificantWaveHeight;
                    }
                    if (spectrum.Mode == XBeachSpectrumMode.Dualpeak && spectrum.SignificantWaveHeight2 > hM0)
                    {
                        hM0 = spectrum.SignificantWaveHeight2;
                    }
                }
                return hM0;
            }
            return 0;
        }

        /// <summary>
        /// Runs the same maximum search as GetWaveHeight, but over peak periods.
        /// </summary>
        public static double GetPeakPeriod(this XBeachGravel1DModel model)
        {
            if (model.WaveInput != null && model.WaveInput is XBeachWaveInputList)
            {
                var waveInput = (model.WaveInput as XBeachWaveInputList);
                double tp = 0.0;
                foreach (var spectrum in waveInput.SpectrumList)
                {
                    if (spectrum.WavePeriod > tp)
                    {
                        tp = spectrum.WavePeriod;
                    }
                    if (spectrum.Mode == XBeachSpectrumMode.Dualpeak && spectrum.WavePeriod2 > tp)
                    {
                        tp = spectrum.WavePeriod2;
                    }
                }
                return tp;
            }
            return 0;
        }

        /// <summary>
        /// Returns the constant water level when one is set. Otherwise it returns the highest value
        /// of the tide function's first component, or 0 when that component has no values.
        /// </summary>
        public static double GetWaterLevel(this XBeachGravel1DModel model)
        {
            if (model.Tide.UseConstantWaterLevel)
            {
                return model.Tide.WaterLevel;
            }
            var zsValues = ((Function) model.Tide).Components.First().Values;
            return zsValues.Count > 0 ? (double) zsValues.MaxValue : 0.0;
        }

        /// <summary>
        /// Without a gauge, or when the samples can't be paired by index, RelativeRunup is set to
        /// null instead of being built.
        /// </summary>
        public static void ExtractRelativeRunup(this XBeachGravel1DModel model)
        {
            if (model.RunupGauge == null)
            {
                model.RunupOutput.RelativeRunup = null;
                return;
            }
            var zValues = new List<double>();
            var times = new List<double>();
            var allXValues = new List<double>();

            model.GetFunctionValues(model.RunupGauge, new[] { "zs", "xz" }, times, new[] { zValues, allXValues });

            // Counts differ when zs is valid at a time where xz is not, or the reverse, because
            // GetFunctionValues then adds the time but only one value. A count of zero also covers
            // a gauge that lacks either component.
            if (times.Count != zValues.Count ||
                allXValues.Count != zValues.Count ||
                times.Count == 0)
            {
                model.RunupOutput.RelativeRunup = null;
                return;
            }
                

            var relativeRunupTimeSeries = new double[zValues.Count];
            for (var i = 0; i < zValues.Count; i++)
            {
                // The tide is evaluated at the sample's seconds value on its first argument; zs
                // 2.5 over a tide of 1.0 gives a relative runup of 1.5.
                var variableFilter = new VariableValueFilter<double>(model.Tide.Arguments[0], times[i]);
                relativeRunupTimeSeries[i] = zValues[i] - model.Tide.Evaluate<double>(variableFilter);
            }
            // A new series replaces any earlier result. The Time argument looked up below must
            // exist on it, or SetValues is called on null.
            model.RunupOutput.RelativeRunup = new TimeSeries {Name = "Relative runup"};
            model.RunupOutput.RelativeRunup.Components.Add(new Variable<double>("x"));
            model.RunupOutput.RelativeRunup.Components.Add(new Variable<double>("zs"));

            GetArgumentByName(model.RunupOutput.RelativeRunup, "Time").SetValues(times.Select(t => model.Seconds2DateTime(t)));
            model.RunupOutput.RelativeRunup.Components[0].SetValues(allXValues);
            model.RunupOutput.RelativeRunup.Components[1].SetValues(relativeRunupTimeSeries);
        }

        private static IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Without RelativeRunup, an existing relative z2% series is only cleared, not replaced.
        /// </summary>
        public static void ExtractRelativeZ2PercentRunup(this XBeachGravel1DModel model)
        {
            if (model.RunupOutput == null || model.RunupOutput.RelativeRunup == null)
            {
                if (model.RunupOutput != null && model.RunupOutput.Z2PercentRunupRelative != null)
                {
                    model.RunupOutput.Z2PercentRunupRelative.Clear();
                }
                return;
            }

            var zValues = new List<double>();
            var times = new List<double>();

            model.GetFunctionValues(model.RunupOutput.RelativeRunup, new [] {"zs"}, times, new[] { zValues});
            
            // The series is created before the length check, so a record that is too short leaves
            // an empty series rather than the previous result.
            model.RunupOutput.Z2PercentRunupRelative = new TimeSeries { Name = "Z2% runup" };
            model.RunupOutput.Z2PercentRunupRelative.Components.Add(new Variable<double>("z2% (relative)"));
            
            var meanPeriod = model.GetMeanPeriod();
            // Blocks aim at 150 mean periods, and the record must span at least 75; with an 8 s
            // mean period that is 1200 s per block and a 600 s minimum.
            var defaultPeriod = 150 * meanPeriod;
            var minPeriodLength = 75 * meanPeriod;

            var timeLength = times.Max() - times.Min();
            if (timeLength < minPeriodLength)
            {
                Log.Warn("time series is not long enough to compute runup statistics");
                return;
            }
            
            var tR2 = new List<DateTime>();
            var zR2 = new List<double>();
            model.Calculatez2PercentRunupPerPeriod(timeLength,times.ToArray(),zValues.ToArray(),tR2,zR2,defaultPeriod,meanPeriod);

            GetArgumentByName(model.RunupOutput.Z2PercentRunupRelative, "Time").SetValues(tR2);
            model.RunupOutput.Z2PercentRunupRelative.Components[0].SetValues(zR2);
        }

        /// <summary>
        /// Computes the same block statistics as ExtractRelativeZ2PercentRunup, but on the gauge's
        /// raw zs, without the tide subtracted.
        /// </summary>
        public static void ExtractZ2PercentRunup(this XBeachGravel1DModel model)
        {
            if (model.RunupGauge == null)
            {
                if (model.RunupOutput != null && model.RunupOutput.Z2PercentRunup != null)
                {
                    model.RunupOutput.Z2PercentRunup.Clear();
                }
                return;
            }

            var zValues = new List<double>();
            var times = new List<double>();

            model.GetFunctionValues(model.RunupGauge, new [] {"zs"}, times, new[] { zValues});
            
            model.RunupOutput.Z2PercentRunup = new TimeSeries { Name = "Z2% runup" };
            model.RunupOutput.Z2PercentRunup.Components.Add(new Variable<double>("z2%"));
            
            var meanPeriod = model.GetMeanPeriod();
            var defaultPeriod = 150 * meanPeriod;
            var minPeriodLength = 75 * meanPeriod;

            // An empty record returns here, before Max and Min, which throw on an empty sequence,
            // and leaves the new series empty.
            if (times.Count == 0)
            {
                return;
            }
            var timeLength = times.Max() - times.Min();
            if (timeLength < minPeriodLength)
            {
                Log.Warn("time series is not long enough to compute runup statistics");
                return;
            }
            
            var tR2 = new List<DateTime>();
            var zR2 = new List<double>();
            model.Calculatez2PercentRunupPerPeriod(timeLength,times.ToArray(),zValues.ToArray(),tR2,zR2,defaultPeriod,meanPeriod);

            GetArgumentByName(model.RunupOutput.Z2PercentRunup, "Time").SetValues(tR2);
            model.RunupOutput.Z2PercentRunup.Components[0].SetValues(zR2);
        }

        /// <summary>
        /// Averages, over all spectra, the period of each spectrum's dominant peak. Single-peak
        /// spectra, and dual-peak spectra whose first height is larger, use WavePeriod; all others
        /// use WavePeriod2, so equal heights pick WavePeriod2. Spectra of 8 s and 10 s give 9 s. An
        /// empty list gives 0, and Calculatez2PercentRunupPerPeriod then adds no blocks.
        /// </summary>
        public static double GetMeanPeriod(this XBeachGravel1DModel model)
        {
            var spectrumList = ((XBeachWaveInputList)model.WaveInput).SpectrumList.ToArray();
            return spectrumList.Sum(spectrum => 
                (spectrum.Mode == XBeachSpectrumMode.Singlepeak ||
                (spectrum.Mode == XBeachSpectrumMode.Dualpeak && 
                spectrum.SignificantWaveHeight > spectrum.SignificantWaveHeight2) ?
                spectrum.WavePeriod : spectrum.WavePeriod2)/spectrumList.Length);
        }

        #region private methods

        // Filter condition is applied to the function to extract and acquire component values for a single function argument.
        // It is thus the caller's responsibility to ensure that the filter is applied properly. 
        public static void GetFunctionValues(this XBeachGravel1DModel model, IFunction function, IEnumerable<string> componentNames,ICollection<double> times,IEnumerable<List<double>> valueLists,VariableValueFilter<double> filter = null)
        {
            var argument = GetArgumentByName(function, "Time");
            var allTimes = argument.GetValues<DateTime>().ToArray();

            // If any requested component is missing, nothing is added to times or valueLists, and
            // callers see empty output.
            if (componentNames.Any(n=>function.Components.All(c=>c.Name != n)))
            {
                return;
            }
            // Builds one value array per requested name, in the order of componentNames, so array
            // j fills the j-th list in valueLists.
            var valuesComponents = componentNames.Select(name => GetComponentValues(function, name, filter).ToArray()).ToList();
            
            for (var i = 0; i < allTimes.Length; i++)
            {
                var hasValue = false;
                for (var j = 0;j<valuesComponents.Count;j++)
                {
                    var valuesComponent = valuesComponents[j];
                    // Values of 1E35 or more, and DateTime.MaxValue times, mark missing data. The
                    // time is added once, at the first valid component, so a time where only one
                    // of two components is valid adds one time but only one value.
                    if (valuesComponent[i] < 1E35 && allTimes[i] != DateTime.MaxValue)
                    {
                        if(!hasValue) 
                        { 
                            times.Add(model.DateTime2Seconds(allTimes[i]));
                            hasValue = true;
                        }
                        valueLists.ElementAt(j).Add(valuesComponent[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the record into equal blocks, rounding the count up: 3000 s with a 1200 s target
        /// gives 2.5, hence 3 blocks of 1000 s. Each block appends its midpoint time to tR2 and its
        /// 2% exceedance value to zR2.
        /// </summary>
        private static void Calculatez2PercentRunupPerPeriod(this XBeachGravel1DModel model, double timeLength, double[] times, double[] zValues,
            List<DateTime> tR2, List<double> zR2, double defaultPeriod, double meanPeriod)
        {
            // The negated comparison also returns, with no blocks, for a NaN target, as well as
            // for zero or a negative one.
            if (!(defaultPeriod > 0))
            {
                return;
            }
            var rawPeriodCount = timeLength/defaultPeriod;
            var periodCount = Math.Floor(rawPeriodCount);
            if (rawPeriodCount - periodCount > 0)
            {
                periodCount = periodCount + 1;
            }
            var periodLength = timeLength / periodCount;
            var startTime = times.Min();

            for (int periodIndex = 0; periodIndex < periodCount; periodIndex++)
            {
                // Block bounds are seconds from the model start, offset to the first sample time.
                var t0 = startTime + periodIndex*periodLength;
                var t1 = startTime + periodIndex*periodLength + periodLength;

                // With a first sample at 100 s and 1000 s blocks, block 0 spans 100 to 1100 s and
                // is labelled 600 s after the model start.
                tR2.Add(model.Seconds2DateTime((t0 + t1) / 2));
                var zValuesBlock = new List<double>();
                var timesBlock = new List<double>();
                for (int i = 0; i < times.Length; i++)
                {
                    var t = times[i];
                    // The interval is half-open, so a sample exactly on a boundary goes to the
                    // later block.
                    if (t >= t0 && t < t1)
                    {
                        timesBlock.Add(t);
                        zValuesBlock.Add(zValues[i]);
                    }
                }
                zR2.Add(XBeachGravelHelper.CalculateExceedenceStatistics(timesBlock.ToArray(), zValuesBlock.ToArray(), meanPeriod));
            }
        }

        /// <summary>
        /// Returns null when no component has the name, a case GetFunctionValues excludes before
        /// calling.
        /// </summary>
        private static IEnumerable<double> GetComponentValues(IFunction function, string componentName, VariableValueFilter<double> filter = null)
        {
            var component = function.Components.FirstOrDefault(c => c.Name == componentName);
            if (component != null)
            {
                return filter == null ? component.GetValues<double>().ToArray() : component.GetValues<double>(filter).ToArray();
            }
            return null;
        }

        #endregion
    }
}
