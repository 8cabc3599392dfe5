/*
 * Shows a wave input spectrum in the property grid as read-only strings. Numbers are formatted
 * with the current culture and at most four decimals, and trailing zeros are dropped. For any mode
 * other than UniModal, the Append helper adds the second-peak value to each paired field.
 */
using System.ComponentModel;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    /// <summary>
    /// ExpandableObjectConverter lets the grid expand this object into its own properties when it
    /// is shown as a nested value.
    /// </summary>
    [DisplayName("Wave input spectrum")]
    [TypeConverter(typeof (ExpandableObjectConverter))]
    public class XBeachWaveInputSpectralProperties : ObjectProperties<XBeachWaveInputSpectral>
    {
        /// <summary>
        /// Only JONSWAP counts as uni-modal; every other mode shows the second set of values as
        /// well.
        /// </summary>
        private bool uniModal { get { return data.Mode == XBeachSpectrumMode.UniModal; } }

        /// <summary>
        /// "0.####" keeps up to four decimals, so 3.14159 shows "3.1416" and 10.50 shows "10.5".
        /// </summary>
        [Category("Spectra")]
        [DisplayName("Time")]
        [Description("Moment (in seconds since the start of the calculation) this spectrum is used as input wave spectrum")]
        public string Time { get { return data.Time.ToString("0.####"); } }

        /// <summary>
        /// Any mode other than UniModal is shown as "Bi-modal".
        /// </summary>
        [Category("Spectra")]
        [DisplayName("Mode")]
        [Description("Uni-modal or Bi-modal (double peaked) spectrum")]
        public string Mode { get { return uniModal ? "Uni-modal" : "Bi-modal"; } }

        /// <summary>
        /// Bi-modal shows both values, for example gamma 3.3 and 7 give "3.3; 7"; uni-modal shows
        /// only "3.3".
        /// </summary>
        [Category("Spectra")]
        [DisplayName("Gamma")]
        [Description("Determines the shape of the spectrum")]
        public string Gamma { get { return data.Gamma.ToString("0.####") + Append(data.Gamma2.ToString("0.####")); } }

        /// <summary>
        /// This follows the same pattern as Gamma: heights 1.5 and 0.8 give "1.5; 0.8" when
        /// bi-modal.
        /// </summary>
        [Category("Spectra")]
        [DisplayName("Wave height")]
        [Description("Significant wave height(s) of the wave spectrum/spectra")]
        public string SignificantWaveHeight { get { return data.SignificantWaveHeight.ToString("0.####") + Append(data.SignificantWaveHeight2.ToString("0.####")); } }

        [Category("Spectra")]
        [DisplayName("Wave period")]
        [Description("Wave period(s) of the wave spectrum/spectra")]
        public string WavePeriod { get { return data.WavePeriod.ToString("0.####") + Append(data.WavePeriod2.ToString("0.####")); } }

        [Category("Spectra")]
        [DisplayName("Spreading")]
        [Description("Directional spreading of the wave spectrum/spectra")]
        public string DirectionalSpreading { get { return data.DirectionalSpreading.ToString("0.####") + Append(data.DirectionalSpreading2.ToString("0.####")); } }

        [Category("Spectra")]
        [DisplayName("Direction")]
        [Description("Direction(s) of the wave spectrum/spectra")]
        public string Direction { get { return data.Direction.ToString("0.####") + Append(data.Direction2.ToString("0.####")); } }

        /// <summary>
        /// Gives a short summary with two decimals, for example "T=0, Hs=2.5, Tp=12".
        /// </summary>
        public override string ToString()
        {
            // The summary uses "0.##" rather than four decimals, so a period of 11.999 shows as
            // "12".
            return string.Format("T={0}, Hs={1}, Tp={2}",
                                 data.Time.ToString("0.##"),
                                 data.SignificantWaveHeight.ToString("0.##"),
                                 data.WavePeriod.ToString("0.##"));
        }

        /// <summary>
        /// Adds the second spectrum's value after "; " only for bi-modal spectra, otherwise
        /// nothing.
        /// </summary>
        private string Append(string toString)
        {
            // uniModal is read again on every call, so all paired fields follow the current mode
            // without any cached state.
            return uniModal ? "" : "; " + toString;
        }
    }
}
