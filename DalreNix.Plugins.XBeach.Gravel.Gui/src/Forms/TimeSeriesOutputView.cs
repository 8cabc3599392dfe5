/*
 * Shows model output as time series at one cross-shore position picked with a slider along the
 * bathymetry transect. Global output variables become time lines; mean output variables become a
 * dashed mean line plus two shaded bands (min to max, and mean ± standard deviation) spanning the
 * model start to stop time. The chosen position flows one way: slider value or
 * CurrentCrossShorePosition → SetCurrentXValue (validated and snapped to a grid point) → text box,
 * slider and event → RefreshChart, which looks up the matching globalx value in each variable and
 * refills the cached chart series. Model property changes for the output store or bathymetry
 * trigger a full RefreshView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Utils;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Utils.Aop;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    /// <summary>
    /// User control that pairs a chart with a bottom strip holding a read-only position box and a
    /// slider. It listens to the owning model, not to the output object itself.
    /// </summary>
    public class TimeSeriesOutputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Slider-to-position mapping state computed by RefreshCrossShoreSlider. NaN in any of the
        /// three means no mapping exists yet, and callers then fall back to the transect minimum.
        /// </summary>
        private double currentTransectMinimum = Double.NaN;
        private double currentTransectMaximum = Double.NaN;
        private double currentDx = Double.NaN;
        private TimeSeriesOutput data;
        /// <summary>
        /// Wraps ModelPropertyChanged. It is attached to and detached from Model.PropertyChanged as
        /// Data changes.
        /// </summary>
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;
        /// <summary>
        /// True only while the CurrentCrossShorePosition setter runs. It stops SetCurrentXValue
        /// from raising CrossShorePositionChanged back to the caller that set the value.
        /// </summary>
        private bool settingCurrentCrossShorePosition;

        private IContainer components;
        private Panel panel1;
        private Label label1;
        private TrackBar trackBar1;
        private TextBox textBox1;
        private ChartView chartView1;

        public TimeSeriesOutputView()
        {
            // The filter matches only the output store and bathymetry property names, so other
            // model property changes can be screened out before a view refresh.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged)
            {
                Filter = (o, e) => e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry",
                FullRefreshEventHandler = ModelPropertyChanged
            };

            InitializeComponent();
            InitializeChartView();

            // The slider has 10000 steps across the transect. For example, a 500 m transect gives
            // 0.05 m per step once RefreshCrossShoreSlider has run.
            trackBar1.Minimum = 0;
            trackBar1.Maximum = 10000;

            RegisterTrackBarChanged();

            // The position box only displays the value; the slider is the only input.
            textBox1.Enabled = false;
        }

        /// <summary>
        /// Series cache keyed by "globalvariable_" or "meanvariable_" plus the variable name (mean
        /// keys also get a suffix). Each series is created and added to the chart once, and later
        /// refreshes only clear and refill its points. Nothing resets Visible after creation, so a
        /// visibility change made through the chart survives refreshes.
        /// </summary>
        private readonly Dictionary<string, IChartSeries> lineSeriesDictionary = new Dictionary<string, IChartSeries>();

        public double CurrentCrossShorePosition
        {
            get
            {
                return currentXValue;
            }
            set
            {
                // Raising the flag first keeps this external change from echoing back through
                // CrossShorePositionChanged. The chart is refreshed even if validation leaves the
                // position unchanged.
                settingCurrentCrossShorePosition = true;
                SetCurrentXValue(value);
                RefreshChart();
                settingCurrentCrossShorePosition = false;
            }
        }

        /// <summary>
        /// Starts as NaN so the first SetCurrentXValue never hits the 'unchanged' early return.
        /// </summary>
        private double currentXValue = Double.NaN;

        public event EventHandler<EventArgs> CrossShorePositionChanged;

        #region ICompositeView implementation

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                // Must detach before data is replaced: Model is derived from data.Owner, so
                // detaching afterwards would target the new model and leave the old subscription
                // live.
                if (data != null)
                {
                    UnRegisterEvents();
                }
                // A value that is not a TimeSeriesOutput becomes null. RefreshView then resets the
                // position to 0 and leaves the chart empty.
                data = value as TimeSeriesOutput;
                RefreshView();

                if (data != null)
                {
                    RegisterEvents();
                }
            }
        }

        public Image Image { get; set; }

        public void EnsureVisible(object item)
        {
        }

        public ViewInfo ViewInfo { get; set; }

        public IEventedList<IView> ChildViews
        {
            get
            {
                // A new list is built on each call, holding only the chart.
                return new EventedList<IView>()
                {
                    chartView1
                };
            }
        }

        public bool HandlesChildViews
        {
            get
            {
                return true;
            }
        }

        public void ActivateChildView(IView childView)
        {

        }

        #endregion

        #region Properties

        public XBeachGravel1DModel Model
        {
            get
            {
                if (data == null)
                {
                    return null;
                }
                // Null when the owner is not an XBeachGravel1DModel. That disables every refresh
                // path, just as having no data does.
                return data.Owner as XBeachGravel1DModel;
            }
        }

        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return chartView1.DateTimeLabelFormatProvider;
            }
            set
            {
                // Null is ignored. Otherwise the axis title is rebuilt from the new provider's
                // units, taken for a zero time span.
                if (value != null)
                {
                    chartView1.DateTimeLabelFormatProvider = value;
                    chartView1.Refresh();
                    chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(new TimeSpan()) + ")";
                }
            }
        }

        #endregion

        #region Methods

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
            var dataPropertyChangedEventArgs = eventArgs as PropertyChangedEventArgs;
            if (dataPropertyChangedEventArgs != null && dataPropertyChangedEventArgs.PropertyName == "Bathymetry")
            {
                // A position of 0 is what RefreshView sets while no bathymetry exists. Resetting
                // it to NaN makes the 'unchanged' check in SetCurrentXValue fail, so the new
                // bathymetry's minimum is applied and the slider mapping is rebuilt even when that
                // minimum is 0.
                if (Math.Abs(currentXValue - 0) < 1e-8)
                {
                    currentXValue = Double.NaN;
                }
            }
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

        private void InitializeChartView()
        {
            // Locks the series types and sets up a ruler. Dragging the ruler reports the time and
            // value difference through CreateString.
            chartView1.Chart.AllowSeriesTypeChange = false;
            chartView1.Title = "";
            chartView1.Chart.Title = "";
            chartView1.DateTimeLabelFormatProvider =
                new XBeachGravelElapsedSecondsFormatProvider();
            chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(new TimeSpan()) + ")";
            chartView1.Chart.LeftAxis.Title = "Value";

            var chartRuler = chartView1.NewRulerTool();
            chartRuler.DifferenceToString = CreateString;
            chartRuler.Enabled = true;
            chartRuler.Cursor = Cursors.Cross;
        }

        private string CreateString(object dx, object dy)
        {
            // Returns an empty label unless the ruler gives a TimeSpan and a double. Both numbers
            // are formatted with at most two decimals in invariant culture, for example 90.456 s →
            // "90.46".
            if (!(dx is TimeSpan) || !(dy is double))
            {
                return "";
            }

            var diffX = ((TimeSpan)dx).TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
            var diffY = ((double)dy).ToString("0.##", CultureInfo.InvariantCulture);

            return string.Format("time difference = {0} seconds" + Environment.NewLine + "height difference = {1} meter",
                                                              diffX,
                                                              diffY);
        }

        private void RefreshView()
        {
            // Without bathymetry the position collapses to 0. ValidateCurrentXValue returns 0 in
            // that case anyway.
            if (Model == null || Model.Bathymetry == null)
            {
                SetCurrentXValue(0);
            }
            else
            {
                var transect = Model.Bathymetry;
                // Before the slider mapping exists, the transect minimum is used. Afterwards the
                // position is recomputed from the slider, for example min 100 + step 2000 × 0.05 =
                // 200, capped at the maximum. Setting it with refreshSlider true rebuilds the
                // mapping when the value changes.
                SetCurrentXValue(
                    Double.IsNaN(currentDx) || Double.IsNaN(currentTransectMaximum) || Double.IsNaN(currentTransectMinimum)
                        ?
                            transect.XMinimal // trying to set x at a non-adjusted value even though transect has not been overwritten yet
                        :
                            Math.Min(currentTransectMinimum + trackBar1.Value * currentDx, currentTransectMaximum)
                    );
            }
            RefreshChart();
        }

        private void RefreshChart()
        {
            // Clears first so no stale points remain when the model or bathymetry has gone. The
            // series themselves stay in the chart.
            ClearExistingSeries();
            if (Model == null || Model.Bathymetry == null)
            {
                return;
            }

            RefreshGlobalSeries();
            RefreshMeanSeries();

            chartView1.Refresh();
        }

        private double ValidateCurrentXValue(double xValue)
        {
            if (Model == null || Model.Bathymetry == null)
            {
                return 0;
            }

            // NaN and out-of-range positions fall back to the transect minimum.
            if (Double.IsNaN(xValue) || xValue < Model.Bathymetry.XMinimal || xValue > Model.Bathymetry.XMaximal)
            {
                return Model.Bathymetry.XMinimal;
            }

            // A position off the grid snaps to the last coordinate below it in sequence order. For
            // ascending coordinates 0, 10, 20, a request for 14 gives 10, while 10.000000001 is
            // kept because it lies within 1e-8 of 10.
            if (Model.Bathymetry.XCoordinates.Any() &&
                Model.Bathymetry.XCoordinates.All(x => Math.Abs(x - xValue) > 1e-8))
            {
                return Model.Bathymetry.XCoordinates.Last(x => x < xValue);
            }
            return xValue;
        }

        private void SetCurrentXValue(double xValue, bool refreshSlider = true)
        {
            var newXValue = ValidateCurrentXValue(xValue);

            // Values within 1e-8 of the current one cause no update, slider move or event. A NaN
            // current value never matches.
            if (Math.Abs(currentXValue - newXValue) < 1e-8)
            {
                return;
            }

            currentXValue = newXValue;
            textBox1.Text = currentXValue.ToString("0.####");
            textBox1.Refresh();
            // Callers reacting to the slider pass false, so the slider is not pushed back to a
            // rounded position.
            if (refreshSlider)
            {
                RefreshCrossShoreSlider();
            }
            if(!settingCurrentCrossShorePosition && CrossShorePositionChanged != null)
            {
                // The event carries null arguments and is suppressed while the public setter is
                // running.
                CrossShorePositionChanged(this, null);
            }
        }

        private void RefreshMeanSeries()
        {
            foreach (var variable in Model.MeanOutputVariables)
            {
                // The prefix keeps mean keys apart from global ones in the shared series cache.
                var key = "meanvariable_" + variable.Name;

                CheckAndAddMeanOutputSeries(variable, key);

                FillMeanOutputSeries(variable, key);
            }
        }

        private void FillMeanOutputSeries(IFunction variable, string key)
        {
            // Picks the last globalx value at or below the current position, within 1e-7. The
            // result is NaN when the variable has no time or globalx values.
            var xValue = GetArgumentByName(variable, "Time").Values.Count == 0 ||
                         GetArgumentByName(variable, "globalx").Values.Count == 0
                             ? double.NaN
                             : GetArgumentValues<double>(variable, "globalx").Last(d => d <= currentXValue || Math.Abs(d - currentXValue) < 1e-7);

            // A missing component or a lookup that does not give exactly one value yields NaN. Any
            // NaN among the four empties all three series.
            var meanValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "mean"), xValue);
            var minValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "min"), xValue);
            var maxValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "max"), xValue);
            var varValue = GetMeanComponentValue(variable, variable.Components.FirstOrDefault(c => c.Name == "var"), xValue);

            foreach (var sup in new[] { "_range", "_statisticsrange", "_mean" })
            {
                var series = lineSeriesDictionary[key + sup];
                series.Clear();

                // Break rather than continue: each series is already empty, because RefreshChart
                // cleared them all and new ones start with no points.
                if (double.IsNaN(meanValue) || double.IsNaN(minValue) || double.IsNaN(maxValue) || double.IsNaN(varValue) || double.IsNaN(xValue))
                {
                    break;
                }
                
                var startVisualizationTime = Model.StartTime;
                var stopVisualizationTime = Model.StopTime;

                switch (sup)
                {
                    case "_mean":
                        series.Add(startVisualizationTime, meanValue);
                        series.Add(stopVisualizationTime, meanValue);
                        break;
                    // Closed rectangle from min to max across the run: start-min, stop-min,
                    // stop-max, start-max and back to start-min.
                    case "_range":
                        series.Add(startVisualizationTime, minValue);
                        series.Add(stopVisualizationTime, minValue);
                        series.Add(stopVisualizationTime, maxValue);
                        series.Add(startVisualizationTime, maxValue);
                        series.Add(startVisualizationTime, minValue);
                        break;
                    default:
                        // Band of mean ± standard deviation (square root of the variance). For
                        // example, mean 1.2 and variance 0.04 draw from 1.0 to 1.4.
                        series.Add(startVisualizationTime, meanValue - Math.Sqrt(varValue));
                        series.Add(stopVisualizationTime, meanValue - Math.Sqrt(varValue));
                        series.Add(stopVisualizationTime, meanValue + Math.Sqrt(varValue));
                        series.Add(startVisualizationTime, meanValue + Math.Sqrt(varValue));
                        series.Add(startVisualizationTime, meanValue - Math.Sqrt(varValue));
                        break;
                }
            }
        }

        private static double GetMeanComponentValue(IFunction variable, IVariable component, double xValue)
        {
            if (component == null)
            {
                return double.NaN;
            }

            var values =
                component.GetValues<double>(new IVariableFilter[]
                    {
                        new VariableValueFilter<double>(GetArgumentByName(variable, "globalx"), xValue),
                    }).ToArray();

            // Filtering by one globalx value should leave one value. Zero values, as with a NaN
            // xValue, or several values are reported as NaN.
            if (values.Length == 1)
            {
                return values[0];
            }
            return Double.NaN;
        }

        private void CheckAndAddMeanOutputSeries(IFunction variable, string key)
        {
            // Only suffixes with no cached series are built, so a variable's three series are
            // created and added to the chart once.
            foreach (var sup in new[] { "_range", "_statisticsrange", "_mean" }.Where(sup => !lineSeriesDictionary.ContainsKey(key + sup)))
            {

                switch (sup)
                {
                    case "_mean":
                        lineSeriesDictionary[key + sup] = new LineChartSeries
                            {
                                Width = 2,
                                Color = GetGlobalLineColor(variable.Name),
                                Title = GetSeriesName(variable, sup),
                                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
                                ShowInLegend = true,
                                PointerVisible = false,
                                Visible = variable.Name == "zs"
                            };
                        break;
                    case "_range":
                    case "_statisticsrange":
                        // The band shares the variable's line colour at 60 transparency, so it
                        // stays tied to the matching mean line.
                        lineSeriesDictionary[key + sup] = new PolygonChartSeries()
                            {
                                Color = GetGlobalLineColor(variable.Name),
                                LineVisible = true,
                                LineColor = GetGlobalLineColor(variable.Name),
                                LineWidth = 1,
                                Title = GetSeriesName(variable, sup),
                                ShowInLegend = true,
                                Transparency = 60,
                                AutoClose = true,
                                Visible = variable.Name == "zs" && sup == "_statisticsrange"
                            };
                        break;
                }
                chartView1.Chart.Series.Add(lineSeriesDictionary[key + sup]);
            }
        }

        private static string GetSeriesName(IFunction variable, string sub = null)
        {
            // Maps a series suffix to a legend label. No suffix, or an unknown one, gives the
            // plain readable name.
            switch (sub)
            {
                case "_range":
                    return GetHumanReadableNameFromKey(variable.Name) + " (range)";
                case "_statisticsrange":
                    return GetHumanReadableNameFromKey(variable.Name) + " (statistics)";
                case "_mean":
                    return GetHumanReadableNameFromKey(variable.Name) + " (mean)";
            }
            return GetHumanReadableNameFromKey(variable.Name);
        }

        private void RefreshGlobalSeries()
        {
            foreach (var variable in Model.GlobalOutputVariables)
            {
                var key = "globalvariable_" + variable.Name;

                CheckAndAddLineChartSeries(variable, key);

                FillGlobalLineSeries(variable, key);
            }
        }

        private void FillGlobalLineSeries(IFunction variable, string key)
        {
            var series = lineSeriesDictionary[key];
            series.Clear();
            // The series is left empty when the variable has no time or globalx values yet.
            if (GetArgumentByName(variable, "Time").Values.Count == 0 ||
                GetArgumentByName(variable, "globalx").Values.Count == 0)
            {
                return;
            }
            var timestamps = GetArgumentValues<DateTime>(variable, "Time").ToArray();
            // Uses the same position lookup as the mean series: the last globalx at or below the
            // current position.
            var globalxValue = GetArgumentValues<double>(variable, "globalx").Last(d => d <= currentXValue || Math.Abs(d - currentXValue) < 1e-7);

            var seriesValues =
                variable.Components[0].GetValues<double>(new IVariableFilter[]
                    {
                        new VariableValueFilter<double>(GetArgumentByName(variable, "globalx"), globalxValue),
                    }).ToArray();

            // Values that do not pair one-to-one with timestamps are not drawn at all.
            if (timestamps.Length != seriesValues.Length)
            {
                return;
            }

            for (var i = 0; i < timestamps.Length; i++)
            {
                // Skips NaN values and timestamps equal to DateTime.MaxValue, so neither becomes a
                // point.
                if (!Double.IsNaN(seriesValues[i]) && !(System.DateTime.MaxValue == timestamps[i]))
                {
                    series.Add(timestamps[i], seriesValues[i]);
                }
            }
        }

        private static IEnumerable<TArgumentValues> GetArgumentValues<TArgumentValues>(IFunction variable, string argumentName)
        {
            var argument = GetArgumentByName(variable, argumentName);
            // Materialises the values. A missing argument gives an empty array.
            return argument != null ? argument.GetValues<TArgumentValues>().ToArray() : new TArgumentValues[0];
        }

        private static IVariable GetArgumentByName(IFunction variable, string argumentName)
        {
            // Exact-name match on the first argument, or null when there is none.
            return variable.Arguments.FirstOrDefault(a => a.Name == argumentName);
        }

        private void CheckAndAddLineChartSeries(IFunction variable, string key)
        {
            // Built once per key. Only the water level line is visible at first.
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

        private static string GetHumanReadableNameFromKey(string key)
        {
            // Falls back to the raw variable name when no explanation is registered.
            if (!XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary.ContainsKey(key))
            {
                return key;
            }

            return XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary[key];
        }

        private Color GetGlobalLineColor(string name)
        {
            // Water level is blue, groundwater level brown, anything else dark green. Line and
            // band series of one variable use the same colour.
            switch (name)
            {
                case "zs":
                    return Color.DodgerBlue;
                case "gwlevel":
                    return Color.SaddleBrown;
            }

            return Color.DarkGreen;
        }

        private void ClearExistingSeries()
        {
            // Removes points only; the series objects, their chart entries and their visibility
            // remain.
            foreach (var series in lineSeriesDictionary.Values)
            {
                series.Clear();
            }
        }

        private void RefreshCrossShoreSlider()
        {
            // With no bathymetry or a zero-width transect there is nothing to map the slider to.
            // The NaN state makes the callers fall back to the transect minimum.
            if (Model == null || Model.Bathymetry == null || Math.Abs(Model.Bathymetry.XMinimal - Model.Bathymetry.XMaximal) < 1e-8)
            {
                currentDx = Double.NaN;
                currentTransectMinimum = Double.NaN;
                currentTransectMaximum = Double.NaN;
                return;
            }

            var transect = Model.Bathymetry;
            // Step size per slider unit, derived from the transect length over the slider's
            // maximum.
            currentDx = transect.Length/trackBar1.Maximum;
            currentTransectMinimum = transect.XMinimal;
            currentTransectMaximum = transect.XMaximal;
            // Positions at or beyond the ends are set to the exact end value and the slider is
            // pinned to that end. Passing false avoids calling this method again.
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
                // Proportional slider position, truncated to an integer. For example, XMinimal
                // 100, length 500 and position 350 give 250 / 500 × 10000 = 5000.
                SetTrackBarValue((int)((currentXValue - transect.XMinimal) / transect.Length * (trackBar1.Maximum - trackBar1.Minimum)));
            }

        }

        private void SetTrackBarValue(int value)
        {
            // Detaching around the assignment keeps this programmatic move from firing
            // TrackBar1OnValueChanged. That would recompute the position from the integer step and
            // refresh the chart a second time.
            UnRegisterTrackBarChanged();
            trackBar1.Value = value;
            RegisterTrackBarChanged();
        }

        private void TrackBar1OnValueChanged(object sender, EventArgs eventArgs)
        {
            if (Model == null || Model.Bathymetry == null)
            {
                return;
            }

            var transect = Model.Bathymetry;
            // Maps the slider step back to a position, for example 0 + 2500 × 0.05 = 125.
            // Validation then snaps this to the grid point at or below it. False keeps the slider
            // where the user put it.
            SetCurrentXValue(Double.IsNaN(currentDx) || Double.IsNaN(currentTransectMaximum) || Double.IsNaN(currentTransectMinimum)
                                 ?
                                     transect.XMinimal // events caused when transect was not replaced yet, so not adjusted
                                 :
                                     Math.Min(currentTransectMinimum + trackBar1.Value * currentDx, currentTransectMaximum),
                                     false);
            // Always redraws, even when validation leaves the position unchanged.
            RefreshChart();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The delayed handler is switched off and disposed first, so it stops forwarding model
            // events before the child components are released.
            modelPropertyChangedEventHandler.Enabled = false;
            modelPropertyChangedEventHandler.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the slider strip at the bottom and lets the chart fill the rest. The panel is
        /// added last, so WinForms docks it first and the chart takes the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            label1 = new Label();
            trackBar1 = new TrackBar();
            textBox1 = new TextBox();
            panel1.SuspendLayout();
            ((ISupportInitialize)trackBar1).BeginInit();
            chartView1 = new ChartView();
            SuspendLayout();

            panel1.Controls.Add(label1);
            panel1.Controls.Add(trackBar1);
            panel1.Controls.Add(textBox1);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 401);
            panel1.Name = "panel1";
            panel1.Size = new Size(741, 45);
            panel1.TabIndex = 0;

            label1.AutoSize = true;
            label1.Location = new Point(4, 6);
            label1.Name = "label1";
            label1.Size = new Size(121, 13);
            label1.TabIndex = 2;
            label1.Text = "Cross-shore position [m]:";

            trackBar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            trackBar1.Location = new Point(237, 0);
            trackBar1.Name = "trackBar1";
            trackBar1.Size = new Size(504, 45);
            trackBar1.TabIndex = 1;

            textBox1.Location = new Point(131, 3);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(100, 20);
            textBox1.TabIndex = 0;

            chartView1.Dock = DockStyle.Fill;
            chartView1.Title = "";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chartView1);
            Controls.Add(panel1);
            Name = "TimeSeriesOutputView";
            Size = new Size(741, 446);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)trackBar1).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Exposes the control's own visibility through the view interface, read-only.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return Visible;
            }
        }
    }
}
