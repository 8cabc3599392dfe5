/*
 * Writes a semicolon-separated table of a gravel model's output over time at one cross-shore
 * position, which is set through CrossShorePosition. After the base class runs
 * CheckDataSourceIsAvailable, ExportItem filters each global variable to a single grid position
 * and collects its time series. It reduces each mean variable to four scalars. The time series
 * goes on the left of the table and a four-row block of statistics on the right. Both blocks share
 * the same rows, so the row count is the larger of the number of time steps and four.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using log4net;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Shell.Core.Workflow;
using DalreNix.Plugins.XBeach.Gravel.Properties;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Export
{
    public class TimeSeriesExporter : XBeachFileExporterBase<TimeSeriesOutput>
    {
        public override string Name
        {
            get { return "XBeach - Time series output"; }
        }

        public override IEnumerable<Type> SourceTypes()
        {
            yield return typeof(TimeSeriesOutput);
        }

        public override string FileFilter
        {
            get { return "XBeach time series output (*.csv)|*.csv|All files (*.*)|*.*"; }
        }

        public override Bitmap Icon
        {
            get { return Resources.table_export; }
        }

        /// <summary>
        /// Position in metres along the globalx axis. It must lie between the smallest and largest
        /// globalx of the first global variable, ends included.
        /// </summary>
        public double CrossShorePosition { get; set; }

        /// <summary>
        /// Returns an empty string when the export can proceed. The range test uses the output
        /// grid, but the message reports the bathymetry's extent, or NaN for both bounds when the
        /// model has no bathymetry.
        /// </summary>
        protected override string CheckDataSourceIsAvailable(XBeachGravel1DModel model)
        {
            if (!model.GlobalOutputVariables.Any() || !model.MeanOutputVariables.Any())
            {
                return string.Format("Trying to export time series output for model '{0}', but the output appears to be emtpy. Please run the model first", model.Name);
            }
            var globalPositions = GetArgumentByName(model.GlobalOutputVariables.First(), "globalx").GetValues<double>();
            if (double.IsNaN(CrossShorePosition) ||
                globalPositions.Min() > CrossShorePosition || globalPositions.Max() < CrossShorePosition)
            {
                var min = model.Bathymetry == null ? double.NaN : model.Bathymetry.XMinimal;
                var max = model.Bathymetry == null ? double.NaN : model.Bathymetry.XMaximal;
                return string.Format("Specified cross-shore position (x = {0} m) was not between the minimum ({1} m) and maximum ({2} m) of the bathymetry.",
                    CrossShorePosition.ToString("0.####"), min, max);
            }
            return "";
        }

        private static IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        protected override void ExportItem(XBeachGravel1DModel model, StreamWriter streamWriter)
        {
            Log.InfoFormat("Exporting time series at cross-shore position x = {0} meters", CrossShorePosition.ToString("0.####", CultureInfo.InvariantCulture));
            
            var outputsTimes = new double[0];
            var globalOutputValues = new List<double[]>();
            
            foreach (var outputVariable in model.GlobalOutputVariables)
            {
                var componentValues = new List<double>();
                var outputTimes = new List<double>();
                var crossShoreArgument = GetArgumentByName(outputVariable, "globalx");
                // Snaps to the last grid position at or below the requested one: with an ascending
                // grid of 0, 1 and 2 and x = 1.6, the series at 1 is exported. Validation ensures
                // that x is not below the grid minimum, so a match exists.
                var maxCrossShorePosition = crossShoreArgument.GetValues<double>().Last(d => d <= CrossShorePosition);
                var filter = new VariableValueFilter<double>(crossShoreArgument, maxCrossShorePosition);
                // GetFunctionValues fills outputTimes and componentValues for the filtered
                // position. They are read back as the time column and as this variable's column.
                model.GetFunctionValues(outputVariable, new[] { outputVariable.Components[0].Name }, outputTimes, new[] { componentValues }, filter);
                globalOutputValues.Add(componentValues.ToArray());
                if (!outputsTimes.Any())
                {
                    // outputs times are the same for each output variable
                    outputsTimes = outputTimes.ToArray();
                }
                else if (outputsTimes.Length != outputTimes.Count)
                {
                    // A series of a different length would misalign the rows, so it is rejected.
                    // Export catches the exception, logs it and returns false.
                    throw new FormatException("Runup output appears to be corrupt. Please re-run te model.");
                }
            }

            var meanOutputValues = new List<double[]>();
            // Each mean variable contributes one value per statistic, taken from the component
            // named mean, min, max or var. The array order is therefore always mean, min, max,
            // var.
            foreach (var outputVariable in model.MeanOutputVariables)
            {
                var mean = GetComponentValue(outputVariable, "mean");
                var min = GetComponentValue(outputVariable, "min");
                var max = GetComponentValue(outputVariable, "max");
                var var = GetComponentValue(outputVariable, "var");
                meanOutputValues.Add(new [] { mean, min, max, var } );
            }
            streamWriter.WriteLine("XBeach-G model output ({0})", model.Name);
            streamWriter.WriteLine("Time series output");
            streamWriter.WriteLine("Cross-shore position (x) = {0} m", CrossShorePosition.ToString("0.####", CultureInfo.InvariantCulture));
            streamWriter.WriteLine(" ");
            streamWriter.WriteLine("Global output:;" + new string(';', model.GlobalOutputVariables.Count() + 1) + "Mean output:");
            // With two global variables, the time and global names take columns 0 to 2. The two
            // leading separators of the mean part leave columns 3 and 4 empty, so the mean
            // variable names start at column 5. This matches the data rows, where column 4 holds
            // the statistic label.
            var headerLine = model.GlobalOutputVariables.Aggregate("Time (s);", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
            headerLine += model.MeanOutputVariables.Aggregate(";;", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
            streamWriter.WriteLine(headerLine);

            // The statistic rows are written even when there are fewer time steps than four. The
            // statistic index equals the row index i.
            var numberOfLines = Math.Max(outputsTimes.Length, 4); // There is alwyas at least one mean output variable
            for (var i = 0; i < numberOfLines; i++)
            {
                string line = "";
                if (outputsTimes.Length <= i)
                {
                    // No global output for this line, just make them empty
                    line += ";" + new string(';', model.GlobalOutputVariables.Count() + 1) + ";";
                }
                else
                {
                    line += OutputToString(outputsTimes, i) + ";";
                    foreach (var globalOutputValue in globalOutputValues)
                    {
                        line += OutputToString(globalOutputValue, i) + ";";
                    }
                    // Leaves one empty column between the last global value and the statistic
                    // label.
                    line += ";";
                }

                // Rows 0 to 3 carry the statistic whose array index equals i. Rows from 4 onward
                // carry only global output.
                switch (i)
                {
                    case 0:
                        line += "mean;" + string.Concat(meanOutputValues.Select(o => OutputToString(o, i) + ";").ToArray()); break;
                    case 1:
                        line += "min;" + string.Concat(meanOutputValues.Select(o => OutputToString(o, i) + ";").ToArray()); break;
                    case 2:
                        line += "max;" + string.Concat(meanOutputValues.Select(o => OutputToString(o, i) + ";").ToArray()); break;
                    case 3:
                        line += "var;" + string.Concat(meanOutputValues.Select(o => OutputToString(o, i) + ";").ToArray()); break;
                }
                streamWriter.WriteLine(line);
            }

            Log.InfoFormat("Finished exporting time series");
        }

        /// <summary>
        /// Values above 1e35 become NaN. Other values get at most four decimals and a period that
        /// does not depend on culture.
        /// </summary>
        private static string OutputToString(double[] o, int i)
        {
            return o[i] > 1e35 ? "NaN" : o[i].ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Looks up a component by name rather than by position. A missing or empty component
        /// yields NaN instead of throwing. NaN is not greater than 1e35, so OutputToString formats
        /// it, and with the invariant culture that gives the text NaN.
        /// </summary>
        private static double GetComponentValue(IFunction variable, string componentName)
        {
            double value;
            var valueComponent = variable.Components.FirstOrDefault(c => c.Name == componentName);
            if (valueComponent == null || valueComponent.Values.Count == 0)
            {
                value = double.NaN;
            }
            else
            {
                value = valueComponent.GetValues<double>().First();
            }
            return value;
        }

        private static ObraZo.Units.IUnit GetUnit(IFunction variable)
        {
            return variable.Components[0].Unit;
        }
    }
}
