/*
 * Writes one semicolon-separated csv file for an XBeach 1D model. It holds the time series of
 * every global output variable at the grid point at or just below CrossShorePosition, next to a
 * block with the mean, min, max and var of every mean output variable. CheckDataSourceIsAvailable
 * rejects models without output and positions outside the range of the first global variable's
 * globalx values. ExportItem first collects all values, then writes three title lines, a spacer, a
 * label row and a header. The data rows that follow carry the time series columns and the
 * aggregate block on the same lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Units;
using ObraZo.Utils;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;
using log4net;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
    /// <summary>
    /// Export time series output of XBeach model to a csv file
    /// </summary>
    public class TimeSeriesExporter : XBeachFileExporterBase
    {
        /// <summary>
        /// The cross-shore position to export the time series output
        /// </summary>
        public double CrossShorePosition { get; set; }

        /// <summary>
        /// Name of the exporter
        /// </summary>
        public override string Name
        {
            get { return Resources.TimeSeriesExporter_Name_XBeach_Time_series_output; }
        }

        /// <summary>
        /// File filter of the exporter
        /// </summary>
        public override string FileFilter
        {
            get { return Resources.TimeSeriesExporter_FileFilter_XBeach_time_series_output_csv_csv_All_files; }
        }

        /// <summary>
        /// "Icon of the exporter
        /// </summary>
        public override Bitmap Icon
        {
            get { return Resources.table_export; }
        }

        /// <summary>
        /// Checks whether the selected context is valid for the exporter
        /// </summary>
        /// <param name="model">The xbeach model to export the data from</param>
        /// <returns>A string with a message text or an empty string when no error</returns>
        protected override string CheckDataSourceIsAvailable(XBeach1DModelBase model)
        {
            // Check for availability of any output
            if (!model.GlobalOutputVariables.Any() || !model.MeanOutputVariables.Any())
            {
                return string.Format(Resources.TimeSeriesExporter_CheckDataSourceIsAvailable_Trying_to_export_time_series_output_for_model_0_but_the_output_appears_to_be_emtpy_Please_run_the_model_first, model.Name);
            }

            // Check whether specified cross-shore position is sensible
            var gridValues = GetArgumentByName(model.GlobalOutputVariables.First(), "globalx").GetValues<double>();
            // A NaN position fails here just like one outside the globalx range; the message
            // quotes the bathymetry extent, or NaN for both bounds when the model has no
            // bathymetry.
            if (double.IsNaN(CrossShorePosition) || gridValues.Min() > CrossShorePosition || gridValues.Max() < CrossShorePosition)
            {
                var xmin = model.Bathymetry == null ? Double.NaN : model.Bathymetry.XMinimal;
                var xmax = model.Bathymetry == null ? Double.NaN : model.Bathymetry.XMaximal;
                return String.Format(Resources.TimeSeriesExporter_CheckDataSourceIsAvailable, CrossShorePosition.ToString("0.####"), xmin, xmax);
            }

            // An empty string means no problem was found.
            return "";
        }

        /// <summary>
        /// Export time series 
        /// </summary>
        /// <param name="model">XBeach model with output that will be transformed in time series</param>
        /// <param name="streamWriter">Stream writer of the to be exported csv file</param>
        /// <exception cref="FormatException">Throws a FormatException when the runup results files are corrupt</exception>
        protected override void ExportItem(XBeach1DModelBase model, StreamWriter streamWriter)
        {
            Log.InfoFormat(Resources.TimeSeriesExporter_ExportItem, CrossShorePosition.ToString("0.####", CultureInfo.InvariantCulture));

            // Get global output

            double[] timeValues = new double[0];
            var globalValues = new List<double[]>(new double[0][]);
            foreach (var globalVariable in model.GlobalOutputVariables)
            {
                var values = new List<double>();
                var time = new List<double>();
                
                // Filter at cross-shore position
                var timeArgument = GetArgumentByName(globalVariable, "globalx");
                // Takes the last globalx value not above the position: for ascending values 0, 1,
                // 2, 3 and position 2.5 this is 2, with no interpolation.
                var valuesLowerThanCrossShorePosition = timeArgument.GetValues<double>().Last(d => d <= CrossShorePosition);
                var filter = new VariableValueFilter<double>(timeArgument, valuesLowerThanCrossShorePosition); 

                // Get values
                model.GetFunctionValues(globalVariable, new[] {
                        globalVariable.Components[0].Name
                    }, time, new[] { values }, filter);

                // Only the first component of each variable is exported. The time axis comes from
                // the first variable, and each later variable must give the same number of time
                // points or the export stops with a FormatException.
                globalValues.Add(values.ToArray());
                if (!timeValues.Any())
                {
                    timeValues = time.ToArray();
                }
                else if (timeValues.Length != time.Count)
                {
                    throw new FormatException(Resources.TimeSeriesExporter_ExportItem_Runup_output_appears_to_be_corrupt_Please_re_run_te_model);
                }
            }

            // Aggregated output

            var aggregateValues = new List<double[]>();
            foreach (var globalVariable in model.MeanOutputVariables)
            {
                // Each array holds mean, min, max and var in that order, which is the order of
                // rows 0 to 3 below; a missing or empty component gives NaN.
                var meanValue = GetComponentValue(globalVariable, "mean");
                var minValue = GetComponentValue(globalVariable, "min");
                var maxValue = GetComponentValue(globalVariable, "max");
                var varValue = GetComponentValue(globalVariable, "var");

                aggregateValues.Add(new[] { meanValue, minValue, maxValue, varValue });
            }

            // Write csvs
            streamWriter.WriteLine("XBeach-G model output ({0})", model.Name);
            streamWriter.WriteLine("Time series output");
            streamWriter.WriteLine("Cross-shore position (x) = {0} m", CrossShorePosition.ToString("0.####", CultureInfo.InvariantCulture));
            streamWriter.WriteLine(" ");
            // A ';' plus Count + 1 more semicolons puts "Mean output:" in the label column of the
            // aggregate block: with two global variables that is column 4, after time, two values
            // and one empty column.
            streamWriter.WriteLine("Global output:" + ';' + new string(';', model.GlobalOutputVariables.Count() + 1) + "Mean output:");
            string header = model.GlobalOutputVariables.Aggregate("Time (s);", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
            // The ";;" leaves the empty column and the label column blank, so each mean variable
            // name sits above its values.
            header += model.MeanOutputVariables.Aggregate(";;", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
            streamWriter.WriteLine(header);

            // At least four rows, so mean, min, max and var are always written even with fewer
            // time points; rows past the series get separators only on the left.
            var rowCount = Math.Max(timeValues.Length, 4);
            for (var i = 0; i < rowCount; i++)
            {
                var outputLine = "";
                if (timeValues.Length <= i)
                {
                    // The same Count + 2 separators as a full row, so the row label stays in its
                    // column.
                    outputLine += (';' + new string(';', model.GlobalOutputVariables.Count() + 1));

                } 
                else
                {
                    outputLine += OutputToString(timeValues, i) + ';';
                    foreach (var gObject in globalValues)
                        outputLine += OutputToString(gObject, i) + ';';
                    outputLine += ';';
                }

                // Row i takes element i of each four-value array, so row 1 writes the min of every
                // mean variable; rows from 4 on end after the global columns.
                switch (i)
                {
                    case 0 :
                        outputLine += "mean;" + string.Concat(aggregateValues.Select(o => OutputToString(o, i) + ';').ToArray()); 
                        break;
                    case 1:
                        outputLine += "min;" + string.Concat(aggregateValues.Select(o => OutputToString(o, i) + ';').ToArray());
                        break;
                    case 2:
                        outputLine += "max;" + string.Concat(aggregateValues.Select(o => OutputToString(o, i) + ';').ToArray());
                        break;
                    case 3:
                        outputLine += "var;" + string.Concat(aggregateValues.Select(o => OutputToString(o, i) + ';').ToArray());
                        break;
                }
                streamWriter.WriteLine(outputLine);
            }

            Log.InfoFormat("Finished exporting time series");
        }

        private static IVariable GetArgumentByName(IFunction function, string name)
        {
            // Returns null when no argument has that name.
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private static string OutputToString(double[] o, int i)
        {
            // Values above 1e35 are written as NaN, the rest with at most four decimals and a dot
            // separator: 2.50001 becomes 2.5.
            return o[i] > 1e35 ? "NaN" : o[i].ToString("0.####", CultureInfo.InvariantCulture);
        }

        private static double GetComponentValue(IFunction variable, string componentName)
        {
            var component = variable.Components.FirstOrDefault(c => c.Name == componentName);
            return component == null || component.Values.Count == 0 ? Double.NaN : component.GetValues<double>().First();
        }

        private static IUnit GetUnit(IFunction variable)
        {
            // Unit of the first component, which for global variables is also the exported
            // component.
            return variable.Components[0].Unit;
        }
    }
}
