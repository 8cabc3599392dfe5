/*
 * Holds spectral wave boundary settings for one or two wave systems and writes them out as XBeach
 * input. WriteInputFile adds the wave lines to the main parameter stream the caller passes in,
 * then creates a separate spectrum file beside it through WriteSpectrumFile. Mode decides whether
 * only the first set of values or both sets go into that file. Clone gives callers an independent
 * copy through the ICloneable interface.
 */
using System;
using System.Globalization;
using System.IO;
using ObraZo.Utils.Aop;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using DalreNix.Plugins.XBeach.Api.Interfaces;
using DalreNix.Plugins.XBeach.Api.Helpers;

namespace DalreNix.Plugins.XBeach.Api.Models.WaveInput
{
    [Entity]
    public class XBeachWaveInputSpectral : Unique<long>, IXBeachInput, ICloneable
    {
        /// <summary>
        /// Both wave systems start with the same values, so switching Mode to bimodal without
        /// further edits writes two identical systems.
        /// </summary>
        public XBeachWaveInputSpectral()
        {
            Mode = XBeachSpectrumMode.UniModal;

            Gamma = 3.3;              Gamma2 = 1;
            
            SignificantWaveHeight = 3; SignificantWaveHeight2 = 3;
            WavePeriod = 12;           WavePeriod2 = 12;
            Direction = 270;           Direction2 = 270;
            
            DirectionalSpreading = 10000;  DirectionalSpreading2 = 10000;
        }
        
        /// <summary>
        /// The caller owns the writer and must have opened it on the main parameter file. The
        /// bcfile line points the model at the spectrum file this method then writes into
        /// exportPath.
        /// </summary>
        public void WriteInputFile(XBeach1DModelBase model, StreamWriter writer, string exportPath)
        {
            writer.WriteLine("instat     = 4");
            writer.WriteLine("bcfile     = waves.lst");
            // rt is the model duration in seconds, for example a StartTime of 0:00 and a StopTime
            // of 1:00 give 3600.
            writer.WriteLine("rt         = " + (model.StopTime - model.StartTime).TotalSeconds);
            writer.WriteLine("dtbc       = 0.15");

            // This name has to match the bcfile value written above, or the model looks for a file
            // that does not exist.
            var spectrumFileName = Path.Combine(exportPath, "waves.lst");
            WriteSpectrumFile(spectrumFileName);
        }

        public void WriteSpectrumFile(string filename)
        {
            // Any Mode other than UniModal falls through to the bimodal branch.
            if (Mode == XBeachSpectrumMode.UniModal)
            {
                using (StreamWriter writer = new StreamWriter(filename))
                {
                    // The invariant culture keeps a decimal point on every machine locale, and the
                    // format always shows at least one decimal, so 3 becomes "3.0".
                    string hm0 = SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture);
                    // The file takes the peak frequency rather than the period: 12 s gives 1/12,
                    // written as 0.0833333333. A period of zero gives infinity and writes
                    // "Infinity".
                    string fp = (1.0 / WavePeriod).ToString("0.0#########", CultureInfo.InvariantCulture);
                    string mainang = Direction.ToString("0.0#########", CultureInfo.InvariantCulture);
                    // Gamma is rounded to at most five decimals, while the other values keep up to
                    // ten.
                    string gammajsp = Gamma.ToString("0.0####", CultureInfo.InvariantCulture);
                    string s = DirectionalSpreading.ToString("0.0#########", CultureInfo.InvariantCulture);

                    writer.WriteLine("Hm0      = " + hm0);
                    writer.WriteLine("fp       = " + fp);
                    writer.WriteLine("mainang  = " + mainang);
                    writer.WriteLine("gammajsp = " + gammajsp);
                    writer.WriteLine("s        = " + s);
                }
            }
            else // Bimodal
            {
                using (StreamWriter writer = new StreamWriter(filename))
                {
                    string hm0 = SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture);
                    string hm0_2 = SignificantWaveHeight2.ToString("0.0#########", CultureInfo.InvariantCulture);
                    string fp = (1.0 / WavePeriod).ToString("0.0#########", CultureInfo.InvariantCulture);
                    string fp_2 = (1.0 / WavePeriod2).ToString("0.0#########", CultureInfo.InvariantCulture);
                    string mainang = Direction.ToString("0.0#########", CultureInfo.InvariantCulture);
                    string mainang_2 = Direction2.ToString("0.0#########", CultureInfo.InvariantCulture);
                    string gammajsp = Gamma.ToString("0.0####", CultureInfo.InvariantCulture);
                    string gammajsp_2 = Gamma2.ToString("0.0####", CultureInfo.InvariantCulture);
                    string s = DirectionalSpreading.ToString("0.0#########", CultureInfo.InvariantCulture);
                    string s_2 = DirectionalSpreading2.ToString("0.0#########", CultureInfo.InvariantCulture);

                    // The first line declares two systems. Each later line lists the first
                    // system's value followed by the second one's, separated by spaces.
                    writer.WriteLine("nmodal = 2");
                    writer.WriteLine("Hm0      = " + hm0 + "   " + hm0_2);
                    writer.WriteLine("fp       = " + fp + "   " + fp_2);
                    writer.WriteLine("mainang  = " + mainang + "   " + mainang_2);
                    writer.WriteLine("gammajsp = " + gammajsp + "   " + gammajsp_2);
                    writer.WriteLine("s        = " + s + "   " + s_2);
                }
            }
        }

        #region PROPERTIES

        #region Normal properties

        public XBeachSpectrumMode Mode { get; set; }

        public double Gamma { get; set; }
        public double Gamma2 { get; set; }

        public double SignificantWaveHeight { get; set; }
        public double SignificantWaveHeight2 { get; set; }

        public double WavePeriod { get; set; }
        public double WavePeriod2 { get; set; }

        public double DirectionalSpreading {get; set;}
        public double DirectionalSpreading2 { get; set; }

        public double Direction { get; set; }
        public double Direction2 { get; set; }

        public double Time { get; set; }

        #endregion
        #endregion


        public object Clone()
        {
            return TypeUtils.MemberwiseClone<XBeachWaveInputSpectral>(this);
        }
    }
}
