/*
 * Holds stationary wave boundary parameters for an XBeach model and writes them to disk. The
 * constructor sets the defaults. WriteInputFile adds four settings to the main input through the
 * given writer, including the run time taken from the model. It also writes the spectrum
 * parameters to waves.lst in the export directory. Clone returns a memberwise copy.
 */
using System;
using System.Globalization;
using System.IO;
using ObraZo.Utils;
using ObraZo.Utils.Reflection;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    public class XBeachWaveInputStationary : Unique<long>, IXBeachInput, ICloneable
    {
        public XBeachWaveInputStationary()
        {
            JohnSwapGamma = 3.3;
            DirectionalSpreadingCoefficient = 10;
            MainAngle = 270;
            SignificantWaveHeight = 9;
            PeakPeriod = 14;
        }

        public double SignificantWaveHeight { get; set; }

        public double PeakPeriod { get; set; }

        public double MainAngle { get; set; }

        public double DirectionalSpreadingCoefficient { get; set; }

        public double JohnSwapGamma { get; set; }

        public void WriteInputFile(XBeach1DModelBase model, StreamWriter writer, string exportPath)
        {
            writer.WriteLine("instat     = 4");
            writer.WriteLine("bcfile     = waves.lst");
            // rt is the run length in seconds, e.g. a stop time two hours after the start time
            // gives 7200.
            writer.WriteLine("rt         = " + (model.StopTime - model.StartTime).TotalSeconds);
            writer.WriteLine("dtbc       = 0.15");

            // The second argument is the append flag: when OverWriteModelSetup is false the lines
            // are appended to an existing waves.lst; when true, the file is replaced.
            using (var bcfileWriter = new StreamWriter(Path.Combine(exportPath, "waves.lst"), !model.OverWriteModelSetup))
            {
                // The format keeps at least one and up to ten decimals, with a point in every
                // culture, e.g. 9 gives "9.0" and 3.3 gives "3.3".
                bcfileWriter.WriteLine("Hm0      = " + SignificantWaveHeight.ToString("0.0#########", CultureInfo.InvariantCulture));
                // The file takes a peak frequency, so the period is inverted, e.g. the default 14
                // s gives 0.0714285714.
                bcfileWriter.WriteLine("fp       = " + (1.0 / PeakPeriod).ToString("0.0#########", CultureInfo.InvariantCulture));
                bcfileWriter.WriteLine("mainang  = " + MainAngle.ToString("0.0#########", CultureInfo.InvariantCulture));
                bcfileWriter.WriteLine("gammajsp = " + JohnSwapGamma.ToString("0.0#########", CultureInfo.InvariantCulture));
                bcfileWriter.WriteLine("s        = " + DirectionalSpreadingCoefficient.ToString("0.0#########", CultureInfo.InvariantCulture));
                bcfileWriter.WriteLine("fnyq     = 0.3");
            }
        }
        public object Clone()
        {
            return TypeUtils.MemberwiseClone<XBeachWaveInputStationary>(this);
        }
    }
}
