using System;
using System.Globalization;
using System.IO;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;

namespace DalreNix.Plugins.XBeach.Api.Models.WaveInput
{
    /// <summary>
    /// Wave input for stationary (normal) XBeach computations
    /// </summary>
    public class XBeachWaveInputStationary : Unique<long>, IXBeachInput, ICloneable
    {
        /// <summary>
        /// Defaults give a ready-to-run storm: 9 m significant wave height, 14 s peak period, waves
        /// from 270 degrees, gamma 3.3 and spreading 10.
        /// </summary>
        public XBeachWaveInputStationary()
        {
            JohnSwapGamma = 3.3; // JONSWAP gamma
            DirectionalSpreadingCoefficient = 10.0;
            MainAngle = 270.0; // Wave direction nautical degrees
            SignificantWaveHeight = 9.0;
            PeakPeriod = 14.0;
        }

        /// <summary>
        /// Significant wave height
        /// </summary>
        public double SignificantWaveHeight { get; set; }

        /// <summary>
        /// Peak period (inverse of the peak frequency)
        /// </summary>
        public double PeakPeriod { get; set; }

        /// <summary>
        /// Angle of incidence [deg]
        /// </summary>
        public double MainAngle { get; set; }

        /// <summary>
        /// Directionality coefficient of spectrum
        /// </summary>
        public double DirectionalSpreadingCoefficient { get; set; }

        /// <summary>
        /// Jonswap gamma
        /// </summary>
        public double JohnSwapGamma { get; set; }

        /// <summary>
        /// Write wave input text to a file
        /// </summary>
        /// <param name="model"></param>
        /// <param name="writer"></param>
        /// <param name="exportPath"></param>
        public void WriteInputFile(XBeach1DModelBase model, StreamWriter writer, string exportPath)
        {
            writer.WriteLine("instat     = 4");
            writer.WriteLine("bcfile     = waves.lst");
            // The boundary series spans the whole simulation, so rt is the run length in seconds;
            // a 1 hour run writes 3600.
            writer.WriteLine("rt         = " + (model.StopTime - model.StartTime).TotalSeconds);
            writer.WriteLine("dtbc       = 0.15");

            // waves.lst is written next to params.txt because bcfile names it with no directory,
            // so exportPath must be the folder params.txt lives in.
            using (var boundariesWriter = new StreamWriter(Path.Combine(exportPath, "waves.lst")))
            {
                // The invariant culture keeps a dot as decimal separator whatever the machine
                // locale; the format keeps at least one decimal and up to ten.
                boundariesWriter.WriteLine("Hm0      = " + SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture));
                // The file wants peak frequency, not period: a 14 s period gives fp =
                // 0.0714285714. A PeakPeriod of zero yields Infinity.
                boundariesWriter.WriteLine("fp       = " + (1/PeakPeriod).ToString("0.0#########", CultureInfo.InvariantCulture));
                boundariesWriter.WriteLine("mainang  = " + MainAngle.ToString("0.0#########", CultureInfo.InvariantCulture));
                boundariesWriter.WriteLine("gammajsp = " + JohnSwapGamma.ToString("0.0#########", CultureInfo.InvariantCulture));
                boundariesWriter.WriteLine("s        = " + DirectionalSpreadingCoefficient.ToString("0.0#########", CultureInfo.InvariantCulture));
                boundariesWriter.WriteLine("fnyq     = 0.3");
            }
        }

        public object Clone()
        {
            // Members are copied one by one; there are only value-type properties, so the clone is
            // independent.
            return TypeUtils.MemberwiseClone<XBeachWaveInputStationary>(this);
        }
    }
}
