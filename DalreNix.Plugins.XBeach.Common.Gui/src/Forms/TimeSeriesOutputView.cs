/*
 * Plots, for one cross-shore position picked with a slider, the time series of every global output
 * variable of an XBeach 1D model, plus horizontal bands built from the mean, min, max and variance
 * of each mean output variable. Setting Data swaps the model subscription, reloads the time and
 * globalx axes from the "zb" variable, picks a position in RefreshView and rebuilds the series in
 * RefreshChart. The current position and its grid index are shared by every fill method. Cached
 * transect bounds and step size map the slider's 0–10000 ticks to metres and back. The slider
 * handler is detached whenever code moves the slider, so programmatic moves do not feed back into
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Charting.Tools;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    public partial class TimeSeriesOutputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Null whenever Data is given anything that is not an XBeach1DModelBase.
        /// </summary>
        private XBeach1DModelBase model;
        /// <summary>
        /// True only while the public CurrentCrossShorePosition setter runs; SetCurrentXValue then
        /// skips raising CrossShorePositionChanged, so a position set from outside is not echoed
        /// back.
        /// </summary>
        private bool settingCurrentCrossShorePosition;
        /// <summary>
        /// Passes on only "XBeachOutputNetCdfStore" and "Bathymetry" changes; created once in the
        /// constructor and disposed in Dispose.
        /// </summary>
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;
        private int currentXValueIndex; // index in results array based on currentXValue
        /// <summary>
        /// Set together by RefreshCrossShoreSlider; if any of the three is NaN, RefreshView and the
        /// slider handler fall back to the transect start instead of converting a tick.
        /// </summary>
        private double currentTransectMinimum = double.NaN;  // real or approximation -> this is to save/cache the current transect Minimum when building the new csrtrackbar
        private double currentTransectMaximum = double.NaN;  // real or approximation -> this is to save/cache the current transect Maximum when building the new csrtrackbar
        private double currentDx = double.NaN; // real or approximation -> this is to save/cache the current slider step size when building the new csrtrackbar
        /// <summary>
        /// Keys are "globalvariable_&lt;name&gt;" or "meanvariable_&lt;name&gt;" plus a sub-key.
        /// Series are created once and only cleared afterwards, so they stay in the chart when the
        /// model changes.
        /// </summary>
        private readonly Dictionary<string, IChartSeries> lineSeriesDictionary = new Dictionary<string, IChartSeries>();
        /// <summary>
        /// Starts at NaN so the first SetCurrentXValue never takes its unchanged-value early
        /// return, because any comparison with NaN is false.
        /// </summary>
        private double currentXValue = double.NaN;
        /// <summary>
        /// Grid x positions from the "zb" variable's globalx argument; empty when there is no
        /// output, and null until the first refresh.
        /// </summary>
        private IList<double> xValues;
        private IList<DateTime> times;

        public TimeSeriesOutputView()
        {
            // Property changes of the model arrive through this delayed handler and end in
            // ModelPropertyChanged.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged) 
                { 
                    Filter = (o, e) => e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry",
                    FullRefreshEventHandler = ModelPropertyChanged,
                };

            // Must run before InitializeChartView, which uses chartView1 created here.
            InitializeComponent();
            InitializeChartView();

            // With 10000 ticks, a 500 m transect gives a step of 0.05 m per tick.
            trackBar1.Minimum = 0;
            trackBar1.Maximum = 10000;
            // Subscribed only after Minimum and Maximum are set, so those assignments do not reach
            // the handler.
            RegisterTrackBarChanged();

            // The box only shows the snapped position; it is written by SetCurrentXValue.
            textBox1.Enabled = false;
        }

        /// <summary>
        /// The getter is NaN before any data. The setter validates and snaps the value to the grid,
        /// moves the slider and redraws, without raising CrossShorePositionChanged.
        /// </summary>
        public double CurrentCrossShorePosition
        {
            get
            {
                return currentXValue;
            }
            set
            {
                settingCurrentCrossShorePosition = true;
                SetCurrentXValue(value);
                RefreshChart();
                settingCurrentCrossShorePosition = false;
            }
        }

        /// <summary>
        /// Raised with this as sender and null args whenever SetCurrentXValue really changes the
        /// position outside the public setter.
        /// </summary>
        public event EventHandler<EventArgs> CrossShorePositionChanged;

        /// <summary>
        /// Order matters: detach from the old model, cast the new one, reload axes, then refresh.
        /// RefreshView reads the slider caches, which still describe the previous transect, so the
        /// old tick position is carried over, then snapped and re-cached for the new model.
        /// </summary>
        public object Data
        {
            get
            {
                return model;
            }
            set
            {
                if (model != null)
                {
                    UnRegisterEvents();
                }

                model = value as XBeach1DModelBase;

                RefreshCrossShoreAndTime();

                RefreshView();

                if (model != null)
                {
                    RegisterEvents();
                }
            }
        }
        public Image Image { get; set; }
        /// <summary>
        /// Intentionally empty; nothing in the view is scrolled to.
        /// </summary>
        public void EnsureVisible(object item)
        {
            
        }
        public ViewInfo ViewInfo { get; set; }
        /// <summary>
        /// Builds a new list on each call, holding only the chart.
        /// </summary>
        public IEventedList<IView> ChildViews
        {
            get
            {
                return new EventedList<IView> { chartView1 };
            }
        }
        public bool HandlesChildViews { get { return true; } }
        /// <summary>
        /// No-op; the chart child is always shown.
        /// </summary>
        public void ActivateChildView(IView childView)
        {
            
        }

        public XBeach1DModelBase Model
        {
            get { return model; }
        }

        /// <summary>
        /// A null value is ignored. Otherwise the provider is applied, the chart is redrawn, and
        /// the bottom axis title takes the provider's unit for a zero time span.
        /// </summary>
        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return chartView1.DateTimeLabelFormatProvider;
            }
            set
            {
                if (value != null)
                {
                    chartView1.DateTimeLabelFormatProvider = value;
                    chartView1.Refresh();
                    chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(new TimeSpan()) + ")";
                }
            }
        }

        /// <summary>
        /// Paired with UnRegisterEvents in the Data setter so that only one model is listened to at
        /// a time.
        /// </summary>
        private void RegisterEvents()
        {
            if (Model != null)
            {
                Model.PropertyChanged += modelPropertyChangedEventHandler;
            }
        }

        private void UnRegisterEvents()
        {
            if (Model != null)
            {
                Model.PropertyChanged -= modelPropertyChangedEventHandler;
            }
        }

        [InvokeRequired]
        private void ModelPropertyChanged(object sender, EventArgs eventArgs)
        {
            if (((PropertyChangedEventArgs)eventArgs).PropertyName == "Bathymetry")
            {
                if (Math.Abs(currentXValue - 0) < 1e-8)
                {
                    currentXValue = double.NaN;
                    currentXValueIndex = -1;
                }
            }

            // Axes are reloaded before RefreshView because position validation checks against
            // xValues.
            RefreshCrossShoreAndTime();

            RefreshView();
        }

        private void RegisterTrackBarChanged()
        {
            trackBar1.ValueChanged += TrackBar1OnValueChanged;
        }

        private void UnRegisterTrackBarChanged()
        {
            trackBar1.ValueChanged -= TrackBar1OnValueChanged;
        }

        /// <summary>
        /// Both axes are taken from the variable named "zb". FillGlobalLineSeries pairs the i-th
        /// time with the i-th value of every global variable, and leaves a series empty when the
        /// counts differ.
        /// </summary>
        private void RefreshCrossShoreAndTime()
        {
            if (Model == null || !Model.GlobalOutputVariables.Any())
            {
                // With no model or no global output, both axes become empty rather than null, so
                // later Count checks work.
                times = new DateTime[0];
                xValues = new double[0];
                return;
            }

            var zbVariable = Model.GlobalOutputVariables.FirstOrDefault(v => v.Name == "zb");

            times = GetArgumentValues<DateTime>(zbVariable, "Time").ToList();
            xValues = GetArgumentValues<double>(zbVariable, "globalx").ToList();
        }

        /// <summary>
        /// Sets up elapsed-time labels on the bottom axis and a ruler tool whose readout is
        /// formatted by CreateString.
        /// </summary>
        private void InitializeChartView()
        {
            chartView1.Chart.AllowSeriesTypeChange = false;
            chartView1.Title = "";
            chartView1.Chart.Title = "";
            chartView1.DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
            chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(new TimeSpan()) + ")";
            chartView1.Chart.LeftAxis.Title = "Value";

            IRulerTool rulerTool = chartView1.NewRulerTool();
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;

        }

        /// <summary>
        /// Formats the ruler difference. For example, dx = 90.5 s and dy = 0.123 give "time
        /// difference = 90.5 seconds" and "height difference = 0.12 meter" on two lines, because
        /// "0.##" keeps at most two decimals. Any other pair of types gives an empty string.
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (dx is TimeSpan && dy is double)
            {
                string deltax = ((TimeSpan)dx).TotalSeconds.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                string deltay = ((double)dy).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

                return String.Format("time difference = {0} seconds" + Environment.NewLine + "height difference = {1} meter",
                                     deltax, deltay);
            }

            return "";
        }

        /// <summary>
        /// Chooses the position before redrawing. Without bathymetry, 0 is validated, which gives 0
        /// on empty axes or the first grid x otherwise. Without cached slider values, it uses the
        /// transect start. Otherwise it restores from the tick: for example, min -100, dx 0.05 and
        /// tick 4000 give 100, capped at the transect maximum.
        /// </summary>
        private void RefreshView()
        {
            if (Model == null || Model.Bathymetry == null)
            {
                SetCurrentXValue(0);
            }
            else
            {
                ITransect firstTransectForGravelOutput = model.Bathymetry;
                if (double.IsNaN(currentDx) || double.IsNaN(currentTransectMaximum) || double.IsNaN(currentTransectMinimum))
                {
                    SetCurrentXValue(firstTransectForGravelOutput.XMinimal);
                }
                else
                {
                    //restore prior csrslider position: currDx, currTransectMax&Min
                    double position = currentTransectMinimum + (trackBar1.Value)*currentDx;

                    SetCurrentXValue(Math.Min(position, currentTransectMaximum));
                }
            }

            RefreshChart();
        }

        /// <summary>
        /// Clears first, so a model without bathymetry leaves empty series instead of stale points.
        /// Global series are filled before the mean bands.
        /// </summary>
        private void RefreshChart()
        {
            ClearExistingSeries();

            if (Model == null || Model.Bathymetry == null)
            {
                return;
            }

            RefreshGlobalSeries();
            RefreshMeanSeries();

            chartView1.Refresh();
        }

        /// <summary>
        /// Snaps a requested x onto the grid. Empty axes give 0. NaN or out-of-range values give
        /// the smallest grid x. An off-grid value gives the last grid x below it, for example 14 on
        /// grid 0, 10, 20 gives 10. The range check treats the first and last entries as the
        /// bounds.
        /// </summary>
        private double ValidateCurrentXValue(double xValue)
        {
            if (xValues == null || xValues == null || !xValues.Any())
            {
                return 0.0;
            }

            if (double.IsNaN(xValue) ||
                xValue < xValues[0] || xValue > xValues.Last())
            {
                return xValues.Min();
            }

            // Snapping here happens only when the bathymetry has x coordinates; otherwise an
            // in-range off-grid value is returned as is, and only the index lookup below snaps.
            if (Model.Bathymetry != null && Model.Bathymetry.XCoordinates.Any() && xValues.All(x => Math.Abs(x - xValue) > 1e-8))
            {
                return xValues.Last(x => x < xValue);
            }

            return xValue;
        }

        /// <summary>
        /// Does nothing when the validated value matches the current one within 1e-8: no text,
        /// slider or event update. refreshSlider is false when called from the slider code itself,
        /// so the user's tick is not moved and RefreshCrossShoreSlider does not recurse.
        /// </summary>
        private void SetCurrentXValue(double xValue, bool refreshSlider = true)
        {
            double validatedValue = ValidateCurrentXValue(xValue);
            if (Math.Abs(currentXValue - validatedValue) < 1e-8)
            {
                return;
            }

            currentXValue = validatedValue;

            // The index is that of the last grid x not above the position, within 1e-7. For
            // example, a position of 10 on grid 0, 10, 20 gives index 1. Empty axes give -1, which
            // makes the mean lookups return NaN.
            double value = xValues == null ||
                           !xValues.Any()
                               ? double.NaN
                               : xValues.Last(
                                   d => d <= currentXValue ||
                                        Math.Abs(d - currentXValue) <
                                        1e-7);

            currentXValueIndex = xValues == null ||
                                 !xValues.Any()
                                     ? -1
                                     : xValues.IndexOf(value);

            // Shows up to four decimals.
            textBox1.Text = currentXValue.ToString("0.####");
            textBox1.Refresh();

            if (refreshSlider)
            {
                RefreshCrossShoreSlider();
            }

            if (!settingCurrentCrossShorePosition && CrossShorePositionChanged != null)
            {
                CrossShorePositionChanged(this, null);
            }
        }

        /// <summary>
        /// For each mean variable, makes sure its three series exist and then fills them at the
        /// current index.
        /// </summary>
        private void RefreshMeanSeries()
        {
            foreach (var meanVariable in Model.MeanOutputVariables)
            {
                string seriesKey = "meanvariable_" + meanVariable.Name;

                CheckAndAddMeanOutputSeries(meanVariable, seriesKey);
                FillMeanOutputSeries(meanVariable, seriesKey);
            }
        }

        /// <summary>
        /// Reads the "mean", "min", "max" and "var" components at the current grid index and draws
        /// them across the whole run, from StartTime to StopTime.
        /// </summary>
        private void FillMeanOutputSeries(IFunction variable, string key)
        {
            var meanValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "mean"), currentXValueIndex);

            var minValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "min"), currentXValueIndex);
            var maxValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "max"), currentXValueIndex);
            var varValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "var"), currentXValueIndex);

            var seriesKeys = new[] { "_range", "_statisticsrange", "_mean" };
            foreach (string seriesSubKey in seriesKeys )
            {
                var lineSeries = lineSeriesDictionary[key + seriesSubKey];
                lineSeries.Clear();

                // If any statistic is NaN, this returns on the first pass after clearing only
                // "_range"; the other two series keep whatever state ClearExistingSeries left them
                // in.
                if (double.IsNaN(meanValue) || double.IsNaN(minValue) || double.IsNaN(maxValue) || double.IsNaN(varValue))
                {
                    return;
                }

                var time0 = Model.StartTime;
                var time1 = Model.StopTime;

                switch(seriesSubKey)
                {
                    case "_mean":
                        lineSeries.Add(time0, meanValue);
                        lineSeries.Add(time1, meanValue);
                        break;
                    // A closed rectangle from min to max; the fifth point repeats the first.
                    case "_range":
                        lineSeries.Add(time0, minValue);
                        lineSeries.Add(time1, minValue);
                        lineSeries.Add(time1, maxValue);
                        lineSeries.Add(time0, maxValue);
                        lineSeries.Add(time0, minValue);
                        break;
                    // "_statisticsrange": a rectangle of mean ± square root of the variance. For
                    // example, mean 1.0 and var 0.04 give a band from 0.8 to 1.2.
                    default:
                        lineSeries.Add(time0, meanValue - Math.Sqrt(varValue));
                        lineSeries.Add(time1, meanValue - Math.Sqrt(varValue));
                        lineSeries.Add(time1, meanValue + Math.Sqrt(varValue));
                        lineSeries.Add(time0, meanValue + Math.Sqrt(varValue));
                        lineSeries.Add(time0, meanValue - Math.Sqrt(varValue));
                        break;
                }
            }
        }

        /// <summary>
        /// Returns NaN for a missing component, an index of -1, or any filter result other than
        /// exactly one value.
        /// </summary>
        private static double GetMeanComponentValue(IFunction variable, IVariable component, int xValueIndex)
        {
            if (component == null || xValueIndex == -1)
            {
                return double.NaN;
            }

            var meanValues = component.GetValues<double>(new VariableIndexFilter(
                                                                           GetArgumentByName(variable, "globalx"),
                                                                           xValueIndex)).ToArray();

            if (meanValues.Length == 1)
            {
                return meanValues[0];
            }

            return double.NaN;    
        }

        /// <summary>
        /// Creates only the missing sub-series and adds each new one to the chart once. The mean is
        /// a dashed line; range and statistics are semi-transparent polygons. By default only "zs"
        /// is visible, showing its mean and statistics band but not its full range.
        /// </summary>
        private void CheckAndAddMeanOutputSeries(IFunction variable, string key)
        {
            foreach (var subKey in new[] { "_range", "_statisticsrange", "_mean" }.Where(sup => !lineSeriesDictionary.ContainsKey(key + sup)))
            {
                switch (subKey)
                {
                    case "_mean":
                        lineSeriesDictionary[key + subKey] = new LineChartSeries
                        {
                            Width = 2,
                            Color = GetGlobalLineColor(variable.Name),
                            Title = GetSeriesName(variable, subKey),
                            DashStyle = DashStyle.Dash,
                            ShowInLegend = true,
                            PointerVisible = false,
                            Visible = variable.Name == "zs"
                        };
                        break;
                    case "_range":
                    case "_statisticsrange":
                        lineSeriesDictionary[key + subKey] = new PolygonChartSeries()
                                                                 {
                                                                     Color = GetGlobalLineColor(variable.Name),
                                                                     LineVisible = true,
                                                                     LineColor = GetGlobalLineColor(variable.Name),
                                                                     LineWidth = 1,
                                                                     Title = GetSeriesName(variable, subKey),
                                                                     ShowInLegend = true,
                                                                     Transparency = 60,
                                                                     AutoClose = true,
                                                                     Visible = variable.Name == "zs" && subKey == "_statisticsrange"
                                                                 };
                        break;
                }
            
                chartView1.Chart.Series.Add(lineSeriesDictionary[key + subKey]);
            }
        }

        /// <summary>
        /// Appends " (range)", " (statistics)" or " (mean)" to the readable name; any other
        /// sub-key, including null, gives the name alone.
        /// </summary>
        private static string GetSeriesName(IFunction variable, string sub = null)
        {
            switch (sub)
            {
                case "_range":
                    return GetHumanReadableNameFromKey(variable.Name) + " (range)";
                case "_statisticsrange":
                    return GetHumanReadableNameFromKey(variable.Name) + " (statistics)";
                case "_mean":
                    return GetHumanReadableNameFromKey(variable.Name) + " (mean)";
                default:
                    return GetHumanReadableNameFromKey(variable.Name);
            }
        }

        /// <summary>
        /// Global series are keyed by variable name, so one series per name is reused across
        /// refreshes.
        /// </summary>
        private void RefreshGlobalSeries()
        {
            foreach (var globalVariable in Model.GlobalOutputVariables)
            {
                string seriesKey = "globalvariable_" + globalVariable.Name;

                CheckAndAddLineChartSeries(globalVariable, seriesKey);
                FillGlobalLineSeries(globalVariable, seriesKey);
            }
        }

        /// <summary>
        /// Takes the first component's values at the current grid index over all times. Points are
        /// added only when their count equals the time count, and NaN values and DateTime.MaxValue
        /// times are left out.
        /// </summary>
        private void FillGlobalLineSeries(IFunction variable, string key)
        {
            var lineSeries = lineSeriesDictionary[key];
            lineSeries.Clear();

            if (times.Count == 0 || xValues.Count == 0)
            {
                return;
            }

            double[] fillVariableSeriesTimes = variable.Components[0].GetValues<double>(
                                new VariableIndexFilter(
                                    GetArgumentByName(variable, "globalx"),
                                    currentXValueIndex))
                                    .ToArray();

            if (times.Count != fillVariableSeriesTimes.Length)
            {
                return;
            }

            for (int i = 0; i < times.Count; i++)
            {
                if (!double.IsNaN(fillVariableSeriesTimes[i]) && !(DateTime.MaxValue == times[i]))
                {
                    lineSeries.Add(times[i], fillVariableSeriesTimes[i]);
                }
            }
        }

        /// <summary>
        /// Copies the argument's values into an array; a missing argument gives an empty array.
        /// </summary>
        private static IEnumerable<TArgumentValues> GetArgumentValues<TArgumentValues>(IFunction variable, string argumentName)
        {
            var argument = GetArgumentByName(variable, argumentName);
            if (argument != null)
            {
                return argument.GetValues<TArgumentValues>().ToArray();
            }
            return new TArgumentValues[0];
        }

        /// <summary>
        /// The first argument with that name, or null if there is none.
        /// </summary>
        private static IVariable GetArgumentByName(IFunction variable, string argumentName)
        {
            return variable.Arguments.FirstOrDefault(a => a.Name == argumentName);
        }

        /// <summary>
        /// Created once per key; only "zs" starts visible.
        /// </summary>
        private void CheckAndAddLineChartSeries(IFunction variable, string key)
        {
            if (!lineSeriesDictionary.ContainsKey(key))
            {
                lineSeriesDictionary[key] = new LineChartSeries
                {
                    Width = 2,
                    Color = GetGlobalLineColor(variable.Name),
                    Title = GetSeriesName(variable),
                    ShowInLegend = true,
                    PointerVisible = false,
                    Visible = variable.Name == "zs"
                };

                chartView1.Chart.Series.Add(lineSeriesDictionary[key]);
            }
        }

        /// <summary>
        /// Falls back to the raw key when the explanation table has no entry for it.
        /// </summary>
        private static string GetHumanReadableNameFromKey(string key)
        {
            if (!XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary.ContainsKey(key))
            {
                return key;
            }

            return XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary[key];
        }

        /// <summary>
        /// Used for both global and mean series, so a variable's line and bands share one colour;
        /// names other than "zs" and "gwlevel" are dark green.
        /// </summary>
        private Color GetGlobalLineColor(string name)
        {
            switch (name)
            {
                case "zs":
                    return Color.DodgerBlue;
                case "gwlevel":
                    return Color.SaddleBrown;
                default:
                    return Color.DarkGreen;
            }
        }

        /// <summary>
        /// Removes the points only; the series objects stay in both the chart and the dictionary.
        /// </summary>
        private void ClearExistingSeries()
        {
            foreach (IChartSeries lineSeries in lineSeriesDictionary.Values)
            {
                lineSeries.Clear();    
            }
        }

        /// <summary>
        /// Recomputes the tick-to-metre caches and puts the slider at the current position. For
        /// example, min -100, length 500 and x 100 give tick (200 / 500) × 10000 = 4000, truncated
        /// toward zero. A missing or zero-length transect sets the caches to NaN.
        /// </summary>
        private void RefreshCrossShoreSlider()
        {
            if (Model == null || Model.Bathymetry == null ||
                Math.Abs(Model.Bathymetry.XMinimal - Model.Bathymetry.XMaximal) < 1e-8)
            {
                currentDx = double.NaN;
                currentTransectMinimum = double.NaN;
                currentTransectMaximum = double.NaN;
                
                return;
            }

            ITransect transect = Model.Bathymetry;

            currentDx = transect.Length/trackBar1.Maximum;
            currentTransectMinimum = transect.XMinimal;
            currentTransectMaximum = transect.XMaximal;

            // Positions at or beyond either end are clamped to that end and the slider is pinned
            // to its limit; refreshSlider false stops this from calling back into itself.
            if (currentXValue <= currentTransectMinimum)
            {
                SetCurrentXValue(currentTransectMinimum, false);
                SetTrackBarValue(trackBar1.Minimum);
            } 
            else if (currentXValue >= currentTransectMaximum)
            {
                SetCurrentXValue(currentTransectMaximum, false);
                SetTrackBarValue(trackBar1.Maximum);
            }
            else
            {
                SetTrackBarValue((int)((currentXValue - transect.XMinimal) / transect.Length * (trackBar1.Maximum - trackBar1.Minimum)));
            }
        }

        /// <summary>
        /// Detaching first keeps this programmatic move from running TrackBar1OnValueChanged, which
        /// would turn the truncated tick back into a slightly different x and redraw a second time.
        /// </summary>
        private void SetTrackBarValue(int value)
        {
            UnRegisterTrackBarChanged();
            trackBar1.Value = value;
            RegisterTrackBarChanged();
        }

        /// <summary>
        /// User slider moves: the tick becomes x = min + tick × dx, capped at max, is snapped to
        /// the grid, and the chart is redrawn without moving the slider back.
        /// </summary>
        private void TrackBar1OnValueChanged(object sender, EventArgs eventArgs)
        {
            if (Model == null)
            {
                return;
            }

            ITransect transect = Model.Bathymetry;

            if (double.IsNaN(currentDx) || double.IsNaN(currentTransectMaximum) || double.IsNaN(currentTransectMinimum))
            {
                SetCurrentXValue(transect == null ? 0 : transect.XMinimal, false);
            }
            else
            {
                var position = currentTransectMinimum + (trackBar1.Value) * currentDx;
                SetCurrentXValue(Math.Min(position, currentTransectMaximum), false);
            }

            RefreshChart();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The delayed model handler owned by this control is switched off and released before
            // the designer components and the base control.
            modelPropertyChangedEventHandler.Enabled = false;
            modelPropertyChangedEventHandler.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private Label label1;
        /// <summary>
        /// Its range of 0–10000 is set in the constructor, not in the designer.
        /// </summary>
        private TrackBar trackBar1;
        private TextBox textBox1;
        private ChartView chartView1;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.chartView1 = new ObraZo.Controls.Swf.Charting.ChartView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.trackBar1);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 401);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(741, 45);
            this.panel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Cross-shore position [m]:";
            // 
            // trackBar1
            // 
            this.trackBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBar1.Location = new System.Drawing.Point(237, 0);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(504, 45);
            this.trackBar1.TabIndex = 1;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(131, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 0;
            // 
            // chartView1
            // 
            this.chartView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartView1.Title = "";
            // 
            // TimeSeriesOutputView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartView1);
            this.Controls.Add(this.panel1);
            this.Name = "TimeSeriesOutputView";
            this.Size = new System.Drawing.Size(741, 446);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Explicit IView member that reports the control's own Visible state.
        /// </summary>
        bool IView.Visible
        {
            get { return this.Visible; }
        }
    }
}
