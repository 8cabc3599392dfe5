/*
 * Writes a semicolon-separated table of a gravel model's output along the cross-shore axis at one
 * chosen time, which is set through OutputTime. The base class's Export calls
 * CheckDataSourceIsAvailable first, so ExportItem can assume that both sets of output variables
 * are non-empty and that OutputTime lies within the run. ExportItem then reads one snapshot per
 * global variable and the four statistics of each mean variable. It writes one row per cross-shore
 * grid position. Set OutputTime before calling Export, because both steps read it.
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
    public class CrossShoreOutputExporter : XBeachFileExporterBase<CrossShoreOutput>
    {
        public override string Name
        {
            get { return "XBeach - Cross-shore output"; }
        }

        public override IEnumerable<Type> SourceTypes()
        {
            yield return typeof(CrossShoreOutput);
        }

        public override string FileFilter
        {
            get { return "XBeach cross-shore output (*.csv)|*.csv|All files (*.*)|*.*"; }
        }

        public override Bitmap Icon
        {
            get { return Resources.table_export; }
        }

        /// <summary>
        /// Requested moment in seconds from the model start time. It is compared against StopTime
        /// minus StartTime, so any value from 0 to the run duration, ends included, is accepted.
        /// </summary>
        public double OutputTime { get; set; }

        /// <summary>
        /// Returns an empty string when the export can proceed; otherwise it returns the message
        /// that the base class logs before aborting. NaN, negative values and values past the
        /// duration all fail: for a run of 3600 s, an OutputTime of 3600 passes and 3600.5 fails.
        /// </summary>
        protected override string CheckDataSourceIsAvailable(XBeachGravel1DModel model)
        {
            if (!model.GlobalOutputVariables.Any() || !model.MeanOutputVariables.Any())
            {
                return string.Format("Trying to export time series output for model '{0}', but the output appears to be emtpy. Please run the model first", model.Name);
            }
            var duration = (model.StopTime - model.StartTime).TotalSeconds;
            if (double.IsNaN(OutputTime) || OutputTime < 0 || OutputTime > duration)
            {
                return string.Format("Specified time (t = {0} seconds) was not within the simulation time (duration = {1} seconds).",
                    OutputTime.ToString("0.####"), duration.ToString("0.####"));
            }
            
            return "";
        }

        protected override void ExportItem(XBeachGravel1DModel model, StreamWriter streamWriter)
        {
            Log.InfoFormat("Exporting cross-shore output at time step t = {0} seconds", OutputTime.ToString("0.##", CultureInfo.InvariantCulture));
            
            var outputsTimes = new double[0];
            var crossShorePositions = new double[0];

            var globalOutputValues = new List<double[]>();
            foreach (var outputVariable in model.GlobalOutputVariables)
            {
                // Gets the time axis of this variable and converts it to seconds since the model
                // start, so it can be compared with OutputTime.
                var timeVariable = GetArgumentByName(outputVariable, "Time");
                var outputsTimesInSeconds = timeVariable.GetValues<DateTime>()
                                                        .Select(time => model.DateTime2Seconds(time))
                                                        .ToArray();
                outputsTimes = outputsTimesInSeconds;
                // Takes the last stored time at or before OutputTime, not the nearest one: with
                // outputs at 0, 10 and 20 s and OutputTime 15, the 10 s snapshot is exported. If
                // no stored time is at or before OutputTime, Last throws and Export logs the
                // failure. The chosen second is converted back to a DateTime to filter the first
                // component.
                var componentValues = outputVariable.Components[0]
                    .GetValues<double>(new VariableValueFilter<DateTime>(timeVariable, model.Seconds2DateTime(outputsTimesInSeconds.Last(d => d <= OutputTime))))
                    .ToArray();
                globalOutputValues.Add(componentValues.ToArray());
                // Positions come only from the first global variable's globalx argument. Every row
                // indexes each value array by the same position index, so later variables must
                // share that grid.
                if (!crossShorePositions.Any())
                {
                    crossShorePositions = GetArgumentByName(outputVariable, "globalx").GetValues<double>().ToArray();
                }
            }

            var meanOutputValues = new List<List<double[]>>();
            // Components are read by position as mean, min, max and var. Each one is indexed per
            // cross-shore position in the rows below, so each must hold at least as many values as
            // there are positions.
            foreach (var outputVariable in model.MeanOutputVariables.ToArray())
            {
                var means = outputVariable.Components[0].GetValues<double>().ToArray();
                var mins = outputVariable.Components[1].GetValues<double>().ToArray();
                var maxs = outputVariable.Components[2].GetValues<double>().ToArray();
                var vars = outputVariable.Components[3].GetValues<double>().ToArray();
                meanOutputValues.Add(new List<double[]>
                                         {
                                             means, mins, maxs, vars
                                         });
            }

            streamWriter.WriteLine("XBeach-G model output ({0})", model.Name);
            streamWriter.WriteLine("Cross-shore output");
            streamWriter.WriteLine("Time = {0} seconds", OutputTime.ToString("0.####", CultureInfo.InvariantCulture));
            streamWriter.WriteLine(" ");
            streamWriter.WriteLine("Global output:;" + new string(';', model.GlobalOutputVariables.Count()) + "Mean output:");
            // With two global and three mean variables, this line starts with three semicolons and
            // follows each name with four. Each name therefore lands in column 3, 7 or 11, above
            // the mean, min, max and var columns of the next header line.
            var headerLine = new string(';', model.GlobalOutputVariables.Count() + 1);
            headerLine += model.MeanOutputVariables.Aggregate("", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");;;;"));
            streamWriter.WriteLine(headerLine);
            var headerLine2 = model.GlobalOutputVariables.Aggregate("x (m);", (current, variable) => current + (variable.Name + " (" + GetUnit(variable) + ");"));
            headerLine2 += model.MeanOutputVariables.Aggregate("", (current, variable) => current + "mean;min;max;var;");
            streamWriter.WriteLine(headerLine2);

            // One row per cross-shore position: x, then each global value, then four statistics
            // per mean variable, with every cell ending in a separator.
            for (var i = 0; i < crossShorePositions.Length; i++)
            {
                var line = "";
                line += crossShorePositions[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";

                foreach (var globalOutputValue in globalOutputValues)
                {
                    line += globalOutputValue[i].ToString("0.####", CultureInfo.InvariantCulture) + ";";
                }

                foreach (var meanOutput in meanOutputValues)
                {
                    line += MeanOutputToString(meanOutput, i, 0) + ";";
                    line += MeanOutputToString(meanOutput, i, 1) + ";";
                    line += MeanOutputToString(meanOutput, i, 2) + ";";
                    line += MeanOutputToString(meanOutput, i, 3) + ";";
                }
                streamWriter.WriteLine(line);
            }

            Log.InfoFormat("Finished exporting cross-shore output");
        }

        /// <summary>
        /// Returns null when no argument has that name. A caller that dereferences the result then
        /// fails inside ExportItem, where Export catches the exception.
        /// </summary>
        private static IVariable GetArgumentByName(IFunction variable, string name)
        {
            return variable.Arguments.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Values above 1e35 are written as NaN. Other values are rounded to at most four decimals
        /// and always use a period, whatever the current culture.
        /// </summary>
        private static string MeanOutputToString(List<double[]> meanOutput, int i, int outputTypeIndex)
        {
            return meanOutput[outputTypeIndex][i] > 1e35 ? "NaN" : meanOutput[outputTypeIndex][i].ToString("0.####", CultureInfo.InvariantCulture);
        }

        private static ObraZo.Units.IUnit GetUnit(IFunction variable)
        {
            return variable.Components[0].Unit;
        }
    }
}
