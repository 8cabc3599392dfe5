/*
 * Maps a spectrum mode to energy densities over the given frequencies for a spectral wave
 * condition, using one JONSWAP shape for uni-modal and the sum of two for bi-modal.
 */
using System;
namespace DalreNix.Plugins.XBeach.Api.Models.WaveInput
{
    public static class ModeExtensions
    {
        public static double[] EvaluateCondition(
            this XBeachSpectrumMode mode,
            double[] frequencies,
            XBeachWaveInputSpectral condition)
        {
            switch (mode)
            {
                case XBeachSpectrumMode.UniModal:
                    return SpectrumShapeHelper.EvaluateJonswap(frequencies, condition.WavePeriod,
                        condition.SignificantWaveHeight, condition.Gamma);
                case XBeachSpectrumMode.BiModal:
                    return SpectrumShapeHelper.EvaluateMultiModal(frequencies, condition);
                default:
                    // Any other mode value fails here.
                    throw new NotImplementedException();
            }
        }
    }
}
