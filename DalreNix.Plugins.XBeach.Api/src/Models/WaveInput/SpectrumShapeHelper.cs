/*
 * Builds JONSWAP wave energy spectra over a frequency array, and sums two of them for bi-modal
 * conditions. EvaluateJonswap first computes an unscaled shape. It then integrates that shape over
 * frequency through MFori to get the zeroth moment, and rescales the densities so the spectrum
 * matches the requested significant wave height.
 */
using System;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.XBeach.Api.Models.WaveInput
{
    public static class SpectrumShapeHelper
    {
        public static double[] EvaluateJonswap(double[] frequencies, double Tp, double H, double gammaPeak = 3.3)
        {
           
            var numberOfFrequencies = frequencies.Length;
          
            var jonswapFreqNoScaling = CreateJonswapUnScaled(frequencies, Tp, gammaPeak);
            
            double moini;
            MFori(frequencies, jonswapFreqNoScaling, out moini);
            // Spectral wave height Hm0 = 4·sqrt(m0) of the unscaled shape.
            var hm0 = 4d * Math.Sqrt(moini);

            #region Scale energy as in fwave:  //Signif wav height to variance energy densities
			for (var i = 0; i < numberOfFrequencies - 1; i++)
            {
                // Energy scales with height squared, so multiplying by (H/hm0)^2 gives the
                // spectrum an Hm0 of H; for example, hm0 = 2 and H = 1 give a factor of 0.25.
                jonswapFreqNoScaling[i] *= Math.Pow((H/hm0), 2.0);
            }
            #endregion
            return jonswapFreqNoScaling;
        }

        public static double[] EvaluateMultiModal(double[] frequencies, XBeachWaveInputSpectral condition)
        {

            var first = EvaluateJonswap(frequencies, condition.WavePeriod, condition.SignificantWaveHeight, condition.Gamma);
            // Both parts use the same frequency array, so they line up index by index, and each is
            // scaled to its own height.
            var second = EvaluateJonswap(frequencies, condition.WavePeriod2, condition.SignificantWaveHeight2, condition.Gamma2);

            var combined = new double[first.Length];
            for (int i = 0; i < first.Length; i++)
            {
                combined[i] = first[i] + second[i];
            }
            return combined;
        }
        
        static void MFori(double[] frequencies, double[] energy, out double mo)
        {
            var transect = new Transect(frequencies, energy);
            // The area under the energy-versus-frequency curve from the lowest to the highest
            // frequency is used as the zeroth spectral moment.
            var volume = transect.CumulativeVolume(transect.XMinimal, transect.XMaximal);
            mo = volume;
        }
        #region Seabif CS (gives non-scaled energy for jonswap, peak period and gammaPeak)
        static double[] CreateJonswapUnScaled(double[] frequencies, double wavePeriod, double gammaPeak)
        {
            var sa = 0.07;
            var sb = 0.09;
            var gravity = 9.81;
            int directionNumRes = 1;

            // Phillips-type constant g²/(2π)^4, for one direction.
            var betaj = directionNumRes * (Math.Pow(gravity, 2) / (Math.Pow(2 * Math.PI, 4)));
                // Phillips parameter, duplicate in characteristics.f90 !
			var fp = 1d / wavePeriod;

            var jonswap = new double[frequencies.Length];
            for (var i = 0; i < jonswap.Length - 1; i++)
            {
                double freq = frequencies[i];
                // Frequencies at or below about 2^-52 are left at zero, because freq^-5 would blow
                // up there.
                if (freq > Math.Pow(2, -52))
                {
                    double coefficient;

                    // Peak width is 0.07 below the peak frequency and 0.09 above it.
                    var currentGamma = freq <
                                       fp ? sa : sb;
                        //calculate overshoot
                        var overshoot = (freq/fp - 1.0)/currentGamma;
                        // This exponent is 1 at fp and decays away from it, so gammaPeak is
                        // applied in full only at the peak.
                        var gammaFactor = Math.Exp(-(Math.Pow(overshoot, 2d)/(2d)));


                        var tempValue = Math.Pow(gammaPeak, gammaFactor);

                       coefficient = betaj*Math.Pow(freq, -5.0)*Math.Exp(-1.25*Math.Pow(freq/fp, -4.0))*
                                     tempValue;

                    jonswap[i] = coefficient;
                }
            }

            return jonswap;
        }
        #endregion
    }
}
