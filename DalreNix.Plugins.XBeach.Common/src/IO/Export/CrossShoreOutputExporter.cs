/*
 * Writes a semicolon-separated snapshot of a 1D XBeach model's cross-shore results at OutputTime.
 * The base class's Export calls CheckDataSourceIsAvailable first and then ExportItem, and both of
 * them read OutputTime, so it must be set before Export is called. ExportItem reads each global
 * variable at the last stored time not later than OutputTime, and reads the four components of
 * each mean variable. It then writes a header block followed by one row per globalx position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Units;
using ObraZo.Utils;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
	public class CrossShoreOutputExporter : XBeachFileExporterBase
	{
		public double OutputTime { get; set; }

		public override string Name
		{
			get { return Resources.CrossShoreOutputExporter_Name_XBeach_Cross_shore_output; }
		}

		public override string FileFilter
		{
			get { return Resources.CrossShoreOutputExporter_FileFilter_XBeach_cross_shore_output_csv_csv_All_files; }
		}

		public override Bitmap Icon
		{
			get { return Resources.table_export; }
		}

		protected override string CheckDataSourceIsAvailable(XBeach1DModelBase model)
		{
			if (!model.GlobalOutputVariables.Any() || !model.MeanOutputVariables.Any())
			{
				return String.Format(Resources.CrossShoreOutputExporter_CheckDataSourceIsAvailable_Trying_to_export_time_series_output_for_model_0_but_the_output_appears_to_be_emtpy_Please_run_the_model_first, model.Name);
			}

			double modelDuration = (model.StopTime - model.StartTime).TotalSeconds;
			// NaN fails every comparison, so it is tested on its own. For example, a run from 0 to
			// 3600 s accepts any OutputTime from 0 through 3600, inclusive.
			if (double.IsNaN(OutputTime) || OutputTime < 0 || OutputTime > modelDuration)
			{
				return String.Format(Resources.CrossShoreOutputExporter_CheckDataSourceIsAvailable, OutputTime.ToString("0.####"),modelDuration.ToString("0.####"));
			}

			return "";
		}

		protected override void ExportItem(XBeach1DModelBase model, StreamWriter streamWriter)
		{
			Log.InfoFormat(Resources.CrossShoreOutputExporter_ExportItem, OutputTime.ToString("0.##", CultureInfo.InvariantCulture));

			var times = new double[0];
			var globalx = new double[0];
			var globalData = new List<double[]>();

			// Collecting global results
			foreach(var variable in model.GlobalOutputVariables)
			{
				var timeArgument = GetArgumentByName(variable, "Time");

				// Stored times are converted to seconds with the model's own conversion, so they
				// can be compared with OutputTime.
				times = timeArgument.GetValues<DateTime>().Select(t => model.DateTime2Seconds(t)).ToArray();
				// The chosen time is the latest one not after OutputTime: with times 0, 60 and 120
				// and an OutputTime of 90, the value at 60 is read. If no time qualifies, Last
				// throws, and Export catches this and reports failure.
				var result = variable.Components[0].GetValues<double>(new VariableValueFilter<DateTime>(timeArgument, model.Seconds2DateTime(times.Last(d => d <= OutputTime)))).ToArray();

				globalData.Add(result.ToArray());
				// The x grid is read only from the first global variable. Every global and mean
				// array is indexed by the same row number below, so each must be at least
				// globalx.Length long.
				if (!globalx.Any())
				{
					var globalxArgument = GetArgumentByName(variable, "globalx");
					globalx = globalxArgument.GetValues<double>().ToArray();
				}
			}
			var meanData = new List<List<double[]>>();

			// Collecting mean results
			foreach (var variable in model.MeanOutputVariables.ToArray())
			{
				var mean = variable.Components[0].GetValues<double>().ToArray();
				var min = variable.Components[1].GetValues<double>().ToArray();
				var max = variable.Components[2].GetValues<double>().ToArray();
				var variance = variable.Components[3].GetValues<double>().ToArray();
				meanData.Add(new List<double[]>{
					mean,
					min,
					max,
					variance
				});
			}

			streamWriter.WriteLine("XBeach model output ({0})", model.Name);
			streamWriter.WriteLine("Cross-shore output");
			streamWriter.WriteLine("Time = {0} seconds", OutputTime.ToString("0.####", CultureInfo.InvariantCulture));
			streamWriter.WriteLine(" ");
			// The global block spans one x column plus one column per variable. With 2 global
			// variables this writes "Global output:;;;Mean output:", which places the mean label
			// in column 4.
			streamWriter.WriteLine("Global output:;" + new string(';', model.GlobalOutputVariables.Count()) + "Mean output:");
			// The leading semicolons skip the x and global columns. Each mean name is then
			// followed by four semicolons so that it sits above its own mean, min, max and var
			// columns.
			var variableNames = new string(';', model.GlobalOutputVariables.Count() + 1);
			variableNames += model.MeanOutputVariables.Aggregate("", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");;;;"));

			streamWriter.WriteLine(variableNames);
			var units = model.GlobalOutputVariables.Aggregate("x (m);", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
			units += model.MeanOutputVariables.Aggregate("", (current, variable) => current + ("mean;min;max;var;"));
			streamWriter.WriteLine(units);

			// Each row holds x, then one value per global variable, then four values per mean
			// variable, in the same order as the header lines.
			for (var i = 0; i < globalx.Length; i++)
			{
				var line = "";
				line += globalx[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
				foreach (var result in globalData)
				{
					line += result[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
				}
				foreach (var variable in meanData)
				{
					line += MeanOutputToString(variable, i, 0) + ";";
					line += MeanOutputToString(variable, i, 1) + ";";
					line += MeanOutputToString(variable, i, 2) + ";";
					line += MeanOutputToString(variable, i, 3) + ";";
				}
				streamWriter.WriteLine(line);
			}

			Log.InfoFormat(Resources.CrossShoreOutputExporter_ExportItem_Finished_exporting_cross_shore_output);
		}

		private static IVariable GetArgumentByName(IFunction variable, string name)
		{
			return variable.Arguments.FirstOrDefault(a => a.Name == name);
		}

		private static string MeanOutputToString(IList<double[]> meanOutput, int i, int outputTypeIndex)
		{
			// Values above 1e35 are written as "NaN". A NaN input fails the comparison, so it
			// reaches ToString, which prints it as "NaN" as well.
			return !(meanOutput[outputTypeIndex][i] > 1e35)
				? meanOutput[outputTypeIndex][i].ToString("0.####", CultureInfo.InvariantCulture)
				: "NaN";
		}

		private static IUnit GetUnit(IFunction variable)
		{
			return variable.Components[0].Unit;
		}
	}
}
