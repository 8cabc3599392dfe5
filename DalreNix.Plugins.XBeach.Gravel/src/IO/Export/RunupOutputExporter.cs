/*
 * Writes a model's runup results to a semicolon-separated text file. CheckDataSourceIsAvailable
 * returns a message when the gauge or the z2% output is missing. ExportItem then pulls four series
 * from the model into parallel lists and checks that each pair of time axes agrees in length. It
 * writes a header and then one row per index. Each row carries the gauge time series on the left
 * and the z2%/R2% series on the right, padded when one side is shorter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using ObraZo.Functions;
using DalreNix.Plugins.XBeach.Gravel.Models;
using DalreNix.Plugins.XBeach.Gravel.Properties;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Export
{
    public class RunupOutputExporter : XBeachFileExporterBase<RunupOutput>
    {
        public override string Name { get { return "XBeach - Runup output"; } }
        public override IEnumerable<System.Type> SourceTypes()
        {
            yield return typeof(RunupOutput);
        }

        public override string FileFilter { get { return "XBeach runup output (*.csv)|*.csv|All files (*.*)|*.*"; } }
        
        public override Bitmap Icon { get { return Resources.table_export; } }

        /// <summary>
        /// Returns an empty string when the runup gauge, the runup output and its z2% function are
        /// all present, and otherwise a message naming the model; the two relative series are not
        /// checked here.
        /// </summary>
        protected override string CheckDataSourceIsAvailable(XBeachGravel1DModel model)
        {
            if (model.RunupGauge == null || model.RunupOutput == null || model.RunupOutput.Z2PercentRunup == null)
            {
                return string.Format("Trying to export Runup output for model '{0}', but the runup output appears to be emtpy. Please run the model first", model.Name);
            }
            return "";
        }

        protected override void ExportItem(XBeachGravel1DModel model, StreamWriter streamWriter)
        {
            var relativeTimes = new List<double>();
            var xCoordinates = new List<double>();
            var zsCoordinates = new List<double>();
            // The lists start empty and are passed for GetFunctionValues to fill with the argument
            // times and, in order, the values of the named components, so zs goes to zsCoordinates
            // and xz to xCoordinates.
            model.GetFunctionValues(model.RunupGauge, new[] { "zs", "xz" }, relativeTimes, new[] { zsCoordinates, xCoordinates });

            var timesRelative = new List<double>();
            var relativeRunup = new List<double>();
            model.GetFunctionValues(model.RunupOutput.RelativeRunup, new[] { "zs" }, timesRelative, new[] { relativeRunup });

            var times = new List<double>();
            var z2Percent = new List<double>();
            model.GetFunctionValues(model.RunupOutput.Z2PercentRunup, new[] { "z2%" }, times, new[] { z2Percent });

            var timesRelative2 = new List<double>();
            var r2Percent = new List<double>();
            model.GetFunctionValues(model.RunupOutput.Z2PercentRunupRelative, new[] { "z2% (relative)" }, timesRelative2, new[] { r2Percent });

            // Only the time counts of each pair are compared: the left block pairs the gauge with
            // the relative runup, the right block pairs z2% with its relative form.
            if (times.Count != timesRelative2.Count || relativeTimes.Count != timesRelative.Count)
            {
                throw new FormatException("Runup output appears to be corrupt. Please re-run te model.");
            }

            streamWriter.WriteLine("XBeach-G model output ({0})", model.Name);
            streamWriter.WriteLine("Runup output");
            streamWriter.WriteLine(" ");
            // The empty column between the two blocks is produced by the extra semicolon written
            // before each right-hand time.
            streamWriter.WriteLine("Time (seconds);x (meters);zs (meters);zs (meters relative to offshore waterlevel);;Time (seconds);Z2%;R2%");

            // The row count is the longer of the two blocks: with 3 gauge times and 5 z2% times,
            // rows 0 to 2 are full and rows 3 and 4 start with ";;;;" so their times still land in
            // the sixth column.
            for (var i = 0; i < System.Math.Max(relativeTimes.Count, times.Count); i++)
            {
                var line = "";

                if (relativeTimes.Count <= i)
                {
                    line += ";;;;";
                }
                else
                {
                    // Times keep up to four decimals and values up to two, always with a decimal
                    // point, e.g. 12.34567 becomes "12.3457" and 2.456 becomes "2.46".
                    line += relativeTimes[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
                    line += xCoordinates[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
                    line += zsCoordinates[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
                    line += relativeRunup[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
                }
                // When the right block is the shorter one, its missing rows simply end after the
                // left block.
                if (times.Count > i)
                {
                    line += ";";
                    line += times[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
                    line += z2Percent[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
                    line += r2Percent[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
                }
                streamWriter.WriteLine(line);

            }

        }
    }
}
