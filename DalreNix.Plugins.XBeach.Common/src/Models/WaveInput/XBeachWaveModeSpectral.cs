/*
 * Builds wave energy spectra for XBeach spectral wave input on a given frequency grid. The mode
 * picks the shape: one JONSWAP curve, the sum of two, or all zeros. Each JONSWAP curve is first
 * built without a height and then scaled so that 4·√m0 of the result matches the requested
 * significant wave height, with m0 obtained from GetMo.
 */
using System;
using System.Collections.Generic;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    public static class ModeExtensions
    {
        public static double[] EvaluateCondition(this XBeachSpectrumMode mode, double[] frequencies, XBeachWaveInputSpectral condition)
        {
            // Any other mode yields an all-zero array as long as the frequency grid.
            switch (mode)
            {
                case XBeachSpectrumMode.UniModal:
                    return SpectrumShapeHelper.EvaluateJonswap(frequencies, condition.WavePeriod, condition.SignificantWaveHeight, condition.Gamma);
                case XBeachSpectrumMode.BiModal:
                    return SpectrumShapeHelper.EvaluateMultiModal(frequencies, condition);
                default:
                    return new double[frequencies.Length];
            }
        }
    }

    public static class SpectrumShapeHelper
    {
        public static double[] EvaluateJonswap(double[] frequencies, double tp, double h, double gammaPeak = 3.3)
        {
            var unScaledJonswap = CreateJonswapUnScaled(frequencies, tp, gammaPeak);

            var moPreUnScaled = GetMo(frequencies, unScaledJonswap);
            var hMoPreUnscaled = 4*Math.Sqrt(moPreUnScaled);
            
            var jonswap = new double[unScaledJonswap.Length];
            for (int i = 0; i < jonswap.Length-1; i++)
            {
                // Energy goes with height squared, so the factor (h / hMoPreUnscaled)² scales
                // 4·√m0 by h / hMoPreUnscaled; e.g. an unscaled height of 2 m and h = 1 m give a
                // factor of 0.25.
                jonswap[i] = unScaledJonswap[i] * Math.Pow(h / hMoPreUnscaled, 2);
            }

            return jonswap;
        }

        public static double[] EvaluateMultiModal(double[] frequencies, XBeachWaveInputSpectral condition)
        {
            // Each mode is scaled to its own height before the two are summed bin by bin on the
            // same grid.
            var jonswap1 = EvaluateJonswap(frequencies, condition.WavePeriod, condition.SignificantWaveHeight, condition.Gamma);
            var jonswap2 = EvaluateJonswap(frequencies, condition.WavePeriod2, condition.SignificantWaveHeight2, condition.Gamma2);

            var result = new double[jonswap1.Length];
            for (var i = 0; i < jonswap1.Length; i++)
            {
                result[i] = jonswap1[i] + jonswap2[i];
            }

            return result;
        }

        private static double GetMo(IEnumerable<double> frequencies, IEnumerable<double> energy)
        {
            var t = new MorphAn.Domain.Transect(frequencies, energy);
            return MorphAn.Domain.Utils.TransectExtensions.CumulativeVolume(t, t.XMinimal, t.XMaximal);
        }

        private static double[] CreateJonswapUnScaled(double[] frequencies, double wavePeriod, double gammaPeak)
        {
            // This is g² / (2π)⁴ with g = 9.81; its level hardly matters because EvaluateJonswap
            // rescales the curve afterwards.
            var scaleFactor = 1.0*Math.Pow(9.81, 2)*Math.Pow(2*Math.PI, -4);
            double fmean = 1.0/wavePeriod;

            var result = new double[frequencies.Length];
            for (int i = 0; i < result.Length - 1; i++)
            {
                var f = frequencies[i];

                // Frequencies at or below 2⁻⁵² stay zero, which keeps f⁻⁵ and the negative power
                // of the normalised frequency finite.
                if (f > Math.Pow(2.0, -52.0))
                {
                    var normalizedFrequency = f/fmean;
                    // The peak width is 0.07 below the peak and 0.09 above; e.g. Tp = 10 s gives a
                    // peak at 0.1 Hz, where r = 1 and gammaE equals gammaPeak (3.3 by default).
                    double sigmaE = f < fmean ? 0.07 : 0.09;

                    double r = Math.Exp(-Math.Pow(normalizedFrequency - 1.0, 2.0)/(2.0*Math.Pow(sigmaE, 2.0)));
                    double gammaE = Math.Pow(gammaPeak, r);
                    result[i] = scaleFactor*
                                Math.Pow(f, -5)*
                                Math.Exp(-1.25*Math.Pow(normalizedFrequency, -4))*
                                gammaE;
                }
            }

            return result;
        }
    }
}
