/*
 * Builds the frequency and energy-density pairs that plot one spectral wave condition. A peak
 * frequency is taken from the condition's period, the range from zero to four times that peak is
 * sampled in steps of one thousandth of the peak, and the condition's mode evaluates the density
 * at each sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    internal static class WavesInputViewHelper
    {
        public static IEnumerable<Tuple<double, double>> CreateDiscretizationFromConditions(XBeachWaveInputSpectral condition)
        {
            // The peak frequency is 1 over the period. In any mode other than Uniform, the shorter
            // of the two periods is used, giving the higher peak and so the wider range. For
            // example, periods of 10 s and 8 s give fPeak = 0.125 Hz and samples from 0 to 0.5 Hz.
            var periods = GetFrequencyDistribution(1.0/(condition.Mode == XBeachSpectrumMode.Uniform
                              ? condition.WavePeriod
                              : Math.Min(condition.WavePeriod, condition.WavePeriod2))).ToArray();
            // The pairing below reads energyDensity by the same index as periods, so it expects
            // one density per sampled frequency.
            var energyDensity = condition.Mode.EvaluateCondition(periods, condition);
            return periods.Select((t, i) => new Tuple<double, double>(t, energyDensity[i]));
        }

        private static IEnumerable<double> GetFrequencyDistribution(double fPeak)
        {
            var list = new List<double>();
            // The step is fPeak/1000, so about 4001 samples result. Repeated addition can round
            // the last value just above 4*fPeak, which drops it.
            for (double f = 0; f <= 4*fPeak; f += fPeak/1000)
            {
                list.Add(f);
            }
            return list.ToList();
        }
    }
}
