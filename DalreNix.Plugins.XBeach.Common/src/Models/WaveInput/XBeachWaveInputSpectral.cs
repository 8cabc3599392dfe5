using System;
using System.Globalization;
using System.IO;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    /// <summary>
    /// Wave boundary conditions for a spectrum
    /// </summary>
    [Entity]
    public class XBeachWaveInputSpectral : Unique<long>, IXBeachInput, ICloneable
    {
        /// <summary>
        /// Create a new wave spectral input object with all fields set to the default value.
        /// </summary>
        public XBeachWaveInputSpectral()
        {
            // Defaults describe one system of 3 m height, 12 s period, from 270 degrees, with a
            // very narrow spread of 1.0E+4; the second system mirrors these except a gamma of 1.0.
            Mode = XBeachSpectrumMode.UniModal;
            Gamma = 3.3;
            Gamma2 = 1.0;
            SignificantWaveHeight = 3.0;
            SignificantWaveHeight2 = 3.0;
            WavePeriod = 12.0;
            WavePeriod2 = 12.0;
            Direction = 270.0;
            Direction2 = 270.0;
            DirectionalSpreading = 1.0E+4;
            DirectionalSpreading2 = 1.0E+4;
        }
        /// <summary>
        /// Gets or sets the time (duration in seconds)
        /// </summary>
        public double Time { get; set; }
        /// <summary>
        /// Gets or sets the Spectrum mode
        /// </summary>
        public XBeachSpectrumMode Mode { get; set; }
        /// <summary>
        /// Gets or sets the gamma.
        /// </summary>
        public double Gamma { get; set; }
        /// <summary>
        /// Gets or sets the gamma2.
        /// </summary>
        public double Gamma2 { get; set; }
        /// <summary>
        /// Gets or sets the significant wave height.
        /// </summary>
        public double SignificantWaveHeight { get; set; }
        /// <summary>
        /// Gets or sets the significant wave height 2.
        /// </summary>
        public double SignificantWaveHeight2 { get; set; }
        /// <summary>
        /// Gets or sets the wave period.
        /// </summary>
        /// <value>
        /// The wave period.
        /// </value>
        public double WavePeriod { get; set; }
        /// <summary>
        /// Gets or sets the wave period2.
        /// </summary>
        /// <value>
        /// The wave period2.
        /// </value>
        public double WavePeriod2 { get; set; }
        /// <summary>
        /// Gets or sets the directional spreading.
        /// </summary>
        public double DirectionalSpreading { get; set; }
        /// <summary>
        /// Gets or sets the directional spreading2.
        /// </summary>
        public double DirectionalSpreading2 { get; set; }
        /// <summary>
        /// Gets or sets the direction (in degrees).
        /// </summary>
        /// <value>
        /// The direction (in degrees).
        /// </value>
        public double Direction { get; set; }
        /// <summary>
        /// Gets or sets the direction2 (in degrees).
        /// </summary>
        /// <value>
        /// The direction2 (in degrees).
        /// </value>
        public double Direction2 { get; set; }
        /// <summary>
        /// Writes the input file.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="exportPath">The export path.</param>
        public void WriteInputFile(XBeach1DModelBase model, StreamWriter writer, string exportPath)
        {
            // These lines go into the parameter file; the spectrum itself goes to waves.lst, whose
            // name here must match the file written below.
            writer.WriteLine("instat     = 4");
            writer.WriteLine("bcfile     = waves.lst");
            // runtime in seconds.  (rt is not the duration of the wave boundary-conditions)
            writer.WriteLine("rt         = " + (model.StopTime - model.StartTime).TotalSeconds);

            // Note: temp. set to a default value
            writer.WriteLine("dtbc       = 0.15");

            // The spectrum file is written after the parameter lines, into the export directory,
            // and honours the model's overwrite setting.
            WriteSpectrumFile(Path.Combine(exportPath, "waves.lst"), model.OverWriteModelSetup);
        }

        /// <summary>
        /// Writes the spectrum file.
        /// </summary>
        public void WriteSpectrumFile(string filename, bool overwrite)
        {
            // The second constructor argument is append, so a false overwrite flag adds to an
            // existing waves.lst instead of replacing it; with overwrite true the file starts
            // empty.
            using (var writer = new StreamWriter(filename, !overwrite))
            {
                // Any mode other than UniModal takes the two-system branch, which reads every
                // second-system property.
                if (Mode == XBeachSpectrumMode.UniModal)
                {
                    // Invariant culture keeps the decimal point a dot on any machine locale, since
                    // the simulator parses this text format.
                    var strWave = SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture);
                    // Peak frequency is the inverse of the period, e.g. a 12 s period gives about
                    // 0.0833333333; a zero period yields infinity, which is written as text rather
                    // than throwing.
                    var strFreq = (1 / WavePeriod).ToString("0.0#########", CultureInfo.InvariantCulture);
                    var strang = Direction.ToString("0.0#########", CultureInfo.InvariantCulture);
                    // Gamma is written with at most five decimals, shorter than the ten allowed
                    // for the other values.
                    var strgamma = Gamma.ToString("0.0####", CultureInfo.InvariantCulture);
                    var strs = DirectionalSpreading.ToString("0.0#########", CultureInfo.InvariantCulture);

                    // write lines:
                    writer.WriteLine("Hm0      = " + strWave);
                    writer.WriteLine("fp       = " + strFreq);
                    writer.WriteLine("mainang  = " + strang);
                    writer.WriteLine("gammajsp = " + strgamma);
                    writer.WriteLine("s        = " + strs);
                }
                else
                {
                    var strWave = SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture);
                    var strWave2 = SignificantWaveHeight2.ToString("0.0#########", CultureInfo.InvariantCulture);

                    // The 1d literal keeps the division in floating point; both modes compute the
                    // same frequency, e.g. 12 s gives about 0.0833333333.
                    var strFreq = (1d / WavePeriod).ToString("0.0#########", CultureInfo.InvariantCulture);
                    var strFreq2 = (1d / WavePeriod2).ToString("0.0#########", CultureInfo.InvariantCulture);

                    var strang = Direction.ToString("0.0#########", CultureInfo.InvariantCulture);
                    var strang2 = Direction2.ToString("0.0#########", CultureInfo.InvariantCulture);

                    var strgamma = Gamma.ToString("0.0####", CultureInfo.InvariantCulture);
                    var strgamma2 = Gamma2.ToString("0.0####", CultureInfo.InvariantCulture);

                    var strs = DirectionalSpreading.ToString("0.0#########", CultureInfo.InvariantCulture);
                    var strs2 = DirectionalSpreading2.ToString("0.0#########", CultureInfo.InvariantCulture);


                    // write lines:
                    writer.WriteLine("nmodal = 2");

                    // Each line carries the first system then the second, separated by spaces, so
                    // the column order must match across all five keys.
                    writer.WriteLine("Hm0      = " + strWave + "   " + strWave2);
                    writer.WriteLine("fp       = " + strFreq + "   " + strFreq2);
                    writer.WriteLine("mainang  = " + strang + "   " + strang2);
                    writer.WriteLine("gammajsp = " + strgamma + "   " + strgamma2);
                    writer.WriteLine("s        = " + strs + "   " + strs2);
                }
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The method performs a shallow copy, not a deep copy.
        /// </para>
        /// </remarks>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The copy shares any reference-typed members with this instance; all properties shown
            // are value types.
            return TypeUtils.MemberwiseClone(this);
        }
    }
}
