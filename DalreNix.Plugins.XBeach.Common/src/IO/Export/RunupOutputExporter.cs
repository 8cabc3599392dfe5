/*
 * Writes the runup gauge time series and the 2% runup statistics side by side into a
 * semicolon-separated file. ExportItem fills parallel lists through model.GetFunctionValues and
 * checks that the paired time lists have matching lengths. It then writes rows with the gauge
 * block on the left and the Z2% block on the right. The longer of the two series sets the number
 * of rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
	public class RunupOutputExporter : XBeachFileExporterBase
	{
		public override string Name
		{
			get { return Resources.RunupOutputExporter_Name_XBeach_Runup_output; }
		}

		public override string FileFilter
		{
			get { return Resources.RunupOutputExporter_FileFilter_XBeach_runup_output_csv_csv_All_files; }
		}

		public override Bitmap Icon
		{
			get { return Resources.table_export; }
		}

		protected override string CheckDataSourceIsAvailable(XBeach1DModelBase model)
		{
			if (model == null || model.RunupGauge == null || model.RunupOutput == null || model.RunupOutput.Z2PercentRunup == null)
			{
				return string.Format(Resources.RunupOutputExporter_CheckDataSourceIsAvailable_Trying_to_export_Runup_output_for_model_0_but_the_runup_output_appears_to_be_emtpy_Please_run_the_model_first, model == null ? "Unknown" : model.Name);
			}
			return "";
		}

		protected override void ExportItem(XBeach1DModelBase model, StreamWriter streamWriter)
		{
			var times = new List<double>();
			var zs = new List<double>();
			var globalXs = new List<double>();
			var relativeRunupTimes = new List<double>();
			var relativeRunups = new List<double>();
			var z2PercentRunupTimes = new List<double>();
			var z2PercentRunups = new List<double>();
			var z2PercentRunupRelativeTimes = new List<double>();
			var z2PercentRunupRelatives = new List<double>();


			// Each call passes component names and output lists in matching order, plus a separate
			// list that receives the times. For example, "zs" goes to zs and "xz" goes to
			// globalXs.
			model.GetFunctionValues(model.RunupGauge, new[] { "zs", "xz"}, times, new List<double>[] {zs,globalXs});
			model.GetFunctionValues(model.RunupOutput.RelativeRunup, new[] { "zs" }, relativeRunupTimes, new List<double>[] { relativeRunups });
			model.GetFunctionValues(model.RunupOutput.Z2PercentRunup, new[] { "z2%"}, z2PercentRunupTimes, new List<double>[] { z2PercentRunups });
			model.GetFunctionValues(model.RunupOutput.Z2PercentRunupRelative, new[] { "z2% (relative)"}, z2PercentRunupRelativeTimes, new List<double>[] { z2PercentRunupRelatives });
			
			// The value lists are indexed with the same row number as their time lists, so a
			// length mismatch would misalign columns. For example, 100 gauge times against 80
			// relative runup times throws here, and Export catches this, logs it and returns
			// false.
			if (z2PercentRunupTimes.Count != z2PercentRunupRelativeTimes.Count || times.Count != relativeRunupTimes.Count)
			{
				throw new FormatException(Resources.RunupOutputExporter_ExportItem_Runup_output_appears_to_be_corrupt_Please_re_run_te_model);
			}
			streamWriter.WriteLine("XBeach model output ({0})", model.Name);
			streamWriter.WriteLine("Runup output");
			streamWriter.WriteLine(" ");
			streamWriter.WriteLine("Time (seconds);x (meters);zs (meters);zs (meters relative to offshore waterlevel);;Time (seconds);Z2%;R2%");

			// With 500 gauge times and 3 Z2% times, the first 3 rows carry both blocks and the
			// remaining rows carry only the gauge block.
			for (var i = 0; i < Math.Max(times.Count, z2PercentRunupTimes.Count); i++)
			{
				var line = "";
				if (times.Count <= i)
				{
					// Four empty cells keep the Z2% block in its own columns once the gauge series
					// has run out.
					line += ";;;;";
				}
				else
				{
					line += times[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
					line += globalXs[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
					line += zs[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
					line += relativeRunups[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
				}

				if (z2PercentRunupTimes.Count > i)
				{
					// The extra separator leaves an empty column between the blocks, matching the
					// ";;" in the header.
					line += ";";
					line += z2PercentRunupTimes[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
					line += z2PercentRunups[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
					line += z2PercentRunupRelatives[i].ToString("0.##", CultureInfo.InvariantCulture) + ";";
				}

				streamWriter.WriteLine(line);
			}
		}
	}
}
