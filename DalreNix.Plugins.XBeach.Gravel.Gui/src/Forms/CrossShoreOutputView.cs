/*
 * Plots cross-shore model output on a chart: the initial bathymetry profile, a line per
 * mean-output component with a shaded min/max band per mean function, the global output profiles
 * at the selected time, and the runup gauge position at that time. Setting Data stores a
 * CrossShoreOutput, reads the model from its Owner, rebuilds the time list, picks a start time,
 * redraws everything and subscribes to the model's PropertyChanged through a delayed, filtered
 * handler. Series other than the initial profile and runup gauge are created on first use, cached
 * by string key, and only emptied and refilled on later refreshes. A dashed vertical cursor line
 * shows the cross-shore position and raises CrossShorePositionChanged when it moves.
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
using ObraZo.Shell.Gui;
using ObraZo.Units;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    public class CrossShoreOutputView : UserControl, ICompositeView, ITimeNavigatable, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Hosts every series and the ruler and cursor tools; it is created in InitializeChartView
        /// rather than in InitializeComponent.
        /// </summary>
        private ChartView chartView1;
        private CrossShoreOutput data;
        private LineChartSeries initialProfileLineSeries;
        /// <summary>
        /// Time whose global profiles are currently drawn; DateTime.MaxValue works as a marker that
        /// forces the next RefreshTimeDependentData call to redraw.
        /// </summary>
        private DateTime plottedTime;
        private PointChartSeries runupGaugePointSeries;
        private TimeNavigatableLabelFormatProvider customDateTimeFormatProvider;
        private ICursorLineTool crossShorePositionLineTool;
        private bool isSynchronizedOutputView;
        /// <summary>
        /// Wraps ModelPropertyChanged so that only model changes that can alter plotted data
        /// trigger a refresh.
        /// </summary>
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler; 
        private IRulerTool rulerTool;
        private IContainer components;
        public event EventHandler<EventArgs> CrossShorePositionChanged;

        public CrossShoreOutputView()
        {
            // The handler is built first because it is readonly. InitializeChartView must run
            // before the CustomDateTimeFormatProvider setter, because that setter raises
            // TimesChanged to listeners.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged)
                                                   {
                                                       Filter = (o, e) => e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry",
                                                       FullRefreshEventHandler = ModelPropertyChanged
                                                   };
            InitializeComponent();
            InitializeChartView();
            CustomDateTimeFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
        }

        /// <summary>
        /// Reads straight from the cursor line tool, so the value survives data changes until
        /// RefreshView clamps it.
        /// </summary>
        public double CurrentCrossShorePosition
        {
            get
            {
                return crossShorePositionLineTool.XValue;
            }
            set
            {
                // Without data, a model or a bathymetry, the assignment is ignored and the cursor
                // keeps its old value.
                if (data == null || Model == null || Model.Bathymetry == null)
                {
                    return;
                }
                crossShorePositionLineTool.XValue = value;
                chartView1.Refresh();
            }
        }

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                // Must run before data is replaced, because UnRegisterEvents finds the model
                // through the current data; unsubscribing afterwards would leave the old model
                // still driving this view.
                if (data != null)
                {
                    UnRegisterEvents();
                }
                // A value that is not a CrossShoreOutput becomes null, and the view then shows an
                // empty chart.
                data = value as CrossShoreOutput;
                if (Model != null && Model.Bathymetry != null)
                {
                    // Each new data set starts the cursor at the left end of the bathymetry.
                    CurrentCrossShorePosition = Model.Bathymetry.XMinimal;
                }
                RefreshTimes();
                // An existing selection is kept; the first available time is chosen only when
                // nothing was selected before.
                if (!TimeSelectionStart.HasValue && Times != null && Times.Any())
                {
                    TimeSelectionStart = Times.First();
                }

                // Resetting the marker makes RefreshView redraw the time-dependent series even
                // when the selected time is unchanged.
                plottedTime = DateTime.MaxValue;
                RefreshView();
                EnableCrossShoreTool();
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
            // A new list holding only the chart is built on each call.
            get { return new EventedList<IView> { chartView1 }; }
        }

        public bool HandlesChildViews
        {
            get { return true; }
        }
        public void ActivateChildView(IView childView)
        {
        }

        bool IView.Visible
        {
            get
            {
                return Visible;
            }
        }

        public DateTime? TimeSelectionStart { get; private set; }

        public DateTime? TimeSelectionEnd { get; private set; }

        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return customDateTimeFormatProvider;
            }
            set
            {
                customDateTimeFormatProvider = value;
                OnTimesChanged();
            }
        }

        /// <summary>
        /// Only start is stored because SelectionMode is Single. The redraw is skipped when start
        /// maps to the output time already plotted.
        /// </summary>
        public void SetCurrentTimeSelection(DateTime? start, DateTime? end)
        {
            TimeSelectionStart = start;
            RefreshTimeDependentData();
        }

        public event Action CurrentTimeSelectionChanged;
        public IEnumerable<DateTime> Times { get; private set; }
        public event Action TimesChanged;
        public TimeSelectionMode SelectionMode { get { return TimeSelectionMode.Single; } }
        public SnappingMode SnappingMode { get { return SnappingMode.None; } }
        /// <summary>
        /// Null when there is no data, or when the output's owner is a different type.
        /// </summary>
        public XBeachGravel1DModel Model
        {
            get
            {
                if (data == null)
                {
                    return null;
                }
                return data.Owner as XBeachGravel1DModel;
            }
        }

        public bool ShowCurrentCrossShorePosition
        {
            get { return showCurrentCrossShorePosition; }
            set
            {
                showCurrentCrossShorePosition = value;
                EnableCrossShoreTool();
            }
        }

        public bool IsSynchronizedOutputView
        {
            set
            {
                isSynchronizedOutputView = value;
                EnableCrossShoreTool();
            }
        }

        /// <summary>
        /// Both Active and Enabled depend on both flags. With the defaults (show true, synchronized
        /// false) the cursor stays hidden until IsSynchronizedOutputView is set to true.
        /// </summary>
        private void EnableCrossShoreTool()
        {
            crossShorePositionLineTool.Active = showCurrentCrossShorePosition && isSynchronizedOutputView;
            crossShorePositionLineTool.Enabled = showCurrentCrossShorePosition && isSynchronizedOutputView;
        }

        private void OnTimesChanged()
        {
            // Raised only when listeners are attached.
            if (TimesChanged != null) TimesChanged();
        }

        private void InitializeChartView()
        {
            chartView1 = new ChartView
                             {
                                 AllowPanning = true,
                                 Dock = DockStyle.Fill,
                                 SelectedPointIndex = -1,
                                 TabIndex = 0,
                                 WheelZoom = true,
                                 DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider()
                             };

            // The ruler reports measured differences through CreateString instead of the chart's
            // default text.
            rulerTool = chartView1.NewRulerTool();
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;

            Controls.Add(chartView1);

            chartView1.Title = "";
            chartView1.Chart.BottomAxis.Title = "Cross-shore distance [m]";
            chartView1.Chart.LeftAxis.Title = "Height [m]";
            chartView1.Chart.AllowSeriesTypeChange = false;
            
            initialProfileLineSeries = new LineChartSeries
                                           {
                                               Width = 2,
                                               Color = Color.SaddleBrown,
                                               Title = "Initial profile",
                                               ShowInLegend = true,
                                               PointerVisible = false
                                           };

            runupGaugePointSeries = new PointChartSeries
                                        {
                                            Color = Color.ForestGreen,
                                            LineColor = Color.DimGray,
                                            Title = "Runup gauge",
                                            ShowInLegend = true,
                                            Size = 8,
                                            Visible = true,
                                            LineVisible = true,
                                            Style = PointerStyles.Rectangle
                                        };

            // Dragging this vertical line fires ValueChanged, which refreshes the chart and
            // forwards CrossShorePositionChanged.
            crossShorePositionLineTool = chartView1.NewCursorLineTool(CursorLineToolStyles.Vertical, Color.Coral, 2, DashStyle.Dash);
            crossShorePositionLineTool.ValueChanged += CursorLineToolValueChanged;
            // These two fixed series are added before any cached series, so they come first in the
            // chart's series collection.
            chartView1.Chart.Series.Add(initialProfileLineSeries);
            chartView1.Chart.Series.Add(runupGaugePointSeries);
        }

        /// <summary>
        /// Builds the ruler's label from the horizontal and vertical differences. It returns an
        /// empty string unless both are doubles. Numbers are formatted with invariant culture to at
        /// most two decimals, and the distance is the Euclidean length. For example, dx = 3 and dy
        /// = 4 give "dx = 3", "dz = 4" and "distance = 5".
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (!(dx is double) || !(dy is double))
            {
                return "";
            }
            string stringX, stringY, stringDistance;

            stringX = ((double) dx).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            stringY = ((double) dy).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            stringDistance = Math.Sqrt(Math.Pow((double) dx, 2) + Math.Pow((double) dy, 2)).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            
            return string.Format("Distances:" + Environment.NewLine + "  dx = {0} meter" + Environment.NewLine + "  dz = {1} meter" + Environment.NewLine + "  distance = {2} meter",
                                    stringX, stringY, stringDistance);
        }

        [InvokeRequired]
        private void CursorLineToolValueChanged(object sender, EventArgs e)
        {
            chartView1.Refresh();

            // The event is raised with null EventArgs, so handlers must not read e.
            if (CrossShorePositionChanged != null)
            {
                CrossShorePositionChanged(this, null);
            }
        }

        [InvokeRequired]
        private void ModelPropertyChanged(object sender, EventArgs eventArgs)
        {
            // The output store or bathymetry changed, so the times are rebuilt first and the
            // plotted-time marker is cleared before redrawing.
            RefreshTimes();
            plottedTime = DateTime.MaxValue;
            // A selection equal to default(DateTime) is replaced by the first real time so that
            // RefreshTimeDependentData can find a match.
            if (TimeSelectionStart.HasValue && TimeSelectionStart.Value == default(DateTime) && Times.Any())
            {
                TimeSelectionStart = Times.First();
            }
            RefreshView();
            EnableCrossShoreTool();
        }

        private void RefreshView()
        {
            // Cached series are only emptied, not removed from the chart, so their legend entries
            // and visibility settings persist.
            initialProfileLineSeries.Clear();
            runupGaugePointSeries.Clear();
            ClearExistingSeries();
            
            // Without a bathymetry the chart stays empty after the clears above.
            if (data == null || Model == null || Model.Bathymetry == null)
            {
                return;
            }
            // Keeps the cursor within the profile. For example, a position of 0 over a bathymetry
            // spanning 50 to 400 moves to 50, and 500 moves to 400.
            if (CurrentCrossShorePosition < Model.Bathymetry.XMinimal)
            {
                CurrentCrossShorePosition = Model.Bathymetry.XMinimal;
            }
            if (CurrentCrossShorePosition > Model.Bathymetry.XMaximal)
            {
                CurrentCrossShorePosition = Model.Bathymetry.XMaximal;
            }

            // The initial profile, mean results and time-dependent profiles are filled in that
            // order, and the chart is repainted once at the end.
            RefreshInitialProfileSeries();
            RefreshMeanResultsSeries();
            RefreshTimeDependentData();
            chartView1.Refresh();
        }

        private void RefreshMeanResultsSeries()
        {
            foreach (var meanFunction in Model.MeanOutputVariables)
            {
                // Every component of a mean function shares the x positions of its "globalx"
                // argument.
                var xValues = ((IFunction)GetArgumentByName(meanFunction, "globalx")).GetValues<double>().ToArray();
                foreach (var component in meanFunction.Components)
                {
                    // The key combines function and component names, so each component gets its
                    // own cached line.
                    var key = "meanvariable_" + meanFunction.Name + "_" + component.Name;
                    CheckLineSeriesExists(component, meanFunction.Name, key);
                    FillLineSeriesWithVariable(xValues, component, key);
                }

                // Each mean function also gets one polygon showing its min/max band.
                var rangeKey = "meanvariable_range_" + meanFunction.Name + "_range";
                CheckPolygonSeriesExists(meanFunction, rangeKey);
                FillPolygonSeriesWithVariable(xValues, meanFunction, rangeKey);
            }
        }

        private static IVariable GetArgumentByName(IFunction variable, string name)
        {
            // Exact, case-sensitive name match; returns null when no argument has that name.
            return variable.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private void RefreshTimeDependentData()
        {
            if (data == null || Model == null ||
                !Model.GlobalOutputVariables.Any() ||
                Times == null || !Times.Any() || !TimeSelectionStart.HasValue)
            {
                return;
            }
            // Selects the latest output time not after the selection. With times 0 s, 60 s and 120
            // s and a selection of 90 s, this gives 60 s. If the selection precedes all times,
            // LastOrDefault yields default(DateTime) and nothing is drawn.
            var currentTime = Times.LastOrDefault(t => t <= TimeSelectionStart.Value);
            // Skips the redraw when this time is already plotted; callers reset plottedTime to
            // MaxValue to force it.
            if (currentTime == default(DateTime) || plottedTime == currentTime)
            {
                return;
            }
            foreach (var globalVariable in Model.GlobalOutputVariables)
            {
                var key = "globalvariable_" + globalVariable.Name;
                CheckGlobalLineSeriesExists(globalVariable, key);
                FillGlobalLineSeriesWithTime(globalVariable, currentTime, key);
            }
            // The marker is set before the runup gauge is handled, so an absent gauge does not
            // cause repeated profile redraws.
            plottedTime = currentTime;
            runupGaugePointSeries.Clear();
            // The gauge point stays cleared when there is no gauge or it holds no double values.
            if (Model.RunupGauge == null || !Model.RunupGauge.GetValues().OfType<double>().Any())
            {
                return;
            }
            // Component 0 supplies the gauge's x and component 2 its height, both filtered to the
            // current time. FirstOrDefault gives 0 when no value matches that time.
            var xRunupGauge = ((IFunction) Model.RunupGauge.Components[0]).GetValues(new VariableValueFilter<DateTime>(GetArgumentByName(Model.RunupGauge, "Time"), currentTime)).OfType<double>().FirstOrDefault();
            var yRunupGauge = ((IFunction) Model.RunupGauge.Components[2]).GetValues(new VariableValueFilter<DateTime>(GetArgumentByName(Model.RunupGauge, "Time"), currentTime)).OfType<double>().FirstOrDefault();
            runupGaugePointSeries.Add(xRunupGauge, yRunupGauge);
        }

        private void ClearExistingSeries()
        {
            // Covers every cached series: mean lines, range polygons and global lines.
            foreach (var chartSeries in chartSeriesDictionary.Values)
            {
                chartSeries.Clear();
            }
        }

        private void RefreshInitialProfileSeries()
        {
            var xpoints = Model.Bathymetry.XCoordinates.ToArray();
            var zpoints = Model.Bathymetry.ZCoordinates.ToArray();

            for (int i = 0; i < xpoints.Length; i++)
            {
                // NaN heights become null points, which leave gaps in the line instead of plotting
                // NaN.
                initialProfileLineSeries.Add(xpoints[i],  !double.IsNaN(zpoints[i]) ? zpoints[i] : (double?)null);
            }
        }

        /// <summary>
        /// Creates the series only on the first call for a key, adds it to the chart once, and
        /// keeps it for later refreshes. The colour follows the component name, the title comes
        /// from the function name plus the component name, and only components whose names start
        /// with "zs" are visible at first.
        /// </summary>
        private void CheckLineSeriesExists(IVariable variable, string name, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                chartSeriesDictionary[key] = new LineChartSeries
                                                 {
                                                     Width = 2,
                                                     Color = GetGlobalLineColor(variable.Name),
                                                     Title = GetHumanReadableNameFromKey(name) + @" (" + variable.Name + @")",
                                                     ShowInLegend = true,
                                                     PointerVisible = false,
                                                     Visible = variable.Name.StartsWith("zs") 
                                                 };
                chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            }
        }

        private void FillLineSeriesWithVariable(double[] xValues, IVariable variable, string key)
        {
            var serie = GetSeries<LineChartSeries>(key);
            serie.Clear();
            // Takes every value of the component, with no time filter.
            var yValues = ((IFunction)variable).GetValues().OfType<double>().ToArray();

            // When the counts differ, the series is left empty after the Clear above.
            if (xValues.Length != yValues.Length)
            {
                return;
            }
            //y values is a array with doubles
            for (int i = 0; i < xValues.Length; i++)
            {
                serie.Add(xValues[i],!double.IsNaN(yValues[i]) ? yValues[i] : (double?) null);
            }
        }

        private void CheckPolygonSeriesExists(IFunction variable, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                // Semi-transparent auto-closed band. It is visible at first only for the function
                // named "zs".
                chartSeriesDictionary[key] = new PolygonChartSeries
                                                 {
                                                     Color = GetPolygonFilleColor(variable.Name),
                                                     LineVisible = true,
                                                     LineColor = GetPolygonLineColor(variable.Name),
                                                     LineWidth = 1,
                                                     Title = GetHumanReadableNameFromKey(variable.Name) + @" (range)",
                                                     ShowInLegend = true,
                                                     Transparency = 60,
                                                     AutoClose = true,
                                                     Visible = variable.Name == "zs"
                                                 };
                chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            }
        }

        private void FillPolygonSeriesWithVariable(double[] xValues, IFunction variable, string key)
        {
            var serie = GetSeries<PolygonChartSeries>(key);
            serie.Clear();

            // The band is taken at the last output time, or at the model's stop time when there
            // are no output times.
            var dateTime = Times.Any()
                               ? Times.Max()
                               : Model.StopTime;
            // If that time is not among the function's own Time values, the polygon stays empty.
            if (((IFunction) GetArgumentByName(variable, "Time")).GetValues<DateTime>().All(v => v != dateTime))
            {
                return;
            }
            var min = variable.Components.First(c => c.Name == "min");
            var minValues = ((IFunction) min).GetValues(new VariableValueFilter<DateTime>(GetArgumentByName(min, "Time"), dateTime)).OfType<double>().ToArray();
            var max = variable.Components.First(c => c.Name == "max");
            var maxValues = ((IFunction) max).GetValues(new VariableValueFilter<DateTime>(GetArgumentByName(max, "Time"), dateTime)).OfType<double>().ToArray();
            // The min and max arrays must both match the x count, or the band is left empty.
            if (minValues.Length != xValues.Length || maxValues.Length != xValues.Length)
            {
                return;
            }
            // Walks min values left to right and then max values right to left, so the outline
            // closes into a band. For x = 0, 10, 20 the points run (0,min0), (10,min1), (20,min2),
            // (20,max2), (10,max1), (0,max0).
            for (int i = 0; i < xValues.Length; i++)
            {
                if (minValues.Length == xValues.Length)
                {
                    serie.Add(xValues[i], !double.IsNaN(minValues[i]) ? minValues[i] : (double?)null);
                }
            }
            for (int i = xValues.Length - 1; i > -1; i--)
            {
                serie.Add(xValues[i], !double.IsNaN(maxValues[i]) ? maxValues[i] : (double?)null);
            }
        }

        private void CheckGlobalLineSeriesExists(IFunction variable, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                // Global profiles are visible at first except those whose names start with qx, uu,
                // Subg or sedero.
                chartSeriesDictionary[key] = new LineChartSeries
                                                 {
                                                     Width = 2,
                                                     Color = GetGlobalLineColor(variable.Name),
                                                     Title = GetHumanReadableNameFromKey(variable.Name),
                                                     ShowInLegend = true,
                                                     PointerVisible = false,
                                                     Visible = !variable.Name.StartsWith("qx") && !variable.Name.StartsWith("uu") &&
                                                               !variable.Name.StartsWith("Subg") && !variable.Name.StartsWith("sedero")
                                                 };
                chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            }
        }

        private void FillGlobalLineSeriesWithTime(IFunction variable, DateTime currentTime, string key)
        {
            var serie = GetSeries<LineChartSeries>(key);
            serie.Clear();
            
            // X positions come from the "globalx" argument values, and heights come from component
            // 0 at the given time; a length mismatch leaves the series empty.
            var xValues = GetArgumentByName(variable, "globalx").Values.OfType<double>().ToList();
            var yValues = ((IFunction) variable.Components[0]).GetValues(new VariableValueFilter<DateTime>(GetArgumentByName(variable, "Time"), currentTime)).OfType<double>().ToList();
            if (xValues.Count != yValues.Count)
            {
                return;
            }
            for (int i = 0; i < xValues.Count; i++)
            {
                serie.Add(xValues[i], !double.IsNaN(yValues[i]) ? yValues[i] : (double?)null);
            }
        }

        /// <summary>
        /// The key must already be registered through one of the Check*Exists methods with a
        /// matching series type; otherwise the lookup or the cast throws.
        /// </summary>
        private TSeries GetSeries<TSeries>(string key)
            where TSeries:IChartSeries
        {
            return (TSeries) chartSeriesDictionary[key];
        }

        private static string GetHumanReadableNameFromKey(string key)
        {
            // Names without an explanation entry are shown as they are.
            if (!XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary.ContainsKey(key))
            {
                return key;
            }
            return XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary[key];
        }

        /// <summary>
        /// Cache of lazily created series. The key prefixes "meanvariable_", "meanvariable_range_"
        /// and "globalvariable_" keep line and polygon series apart.
        /// </summary>
        private readonly Dictionary<string, IChartSeries> chartSeriesDictionary = new Dictionary<string, IChartSeries>();
        private bool showCurrentCrossShorePosition = true;

        private void RegisterEvents()
        {
            // The subscription goes to the model of the current data, so it must be made after
            // data is assigned.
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

        private void RefreshTimes()
        {
            // Times come from the Time argument of the first global output variable, with MaxValue
            // entries dropped and the rest sorted ascending. An empty list, never null, results
            // when there is nothing to read.
            Times = (data == null || Model == null || !Model.GlobalOutputVariables.Any())
                        ? new List<DateTime>()
                        : GetArgumentByName(Model.GlobalOutputVariables.First(), "Time").Values.OfType<DateTime>().Where(t => t != DateTime.MaxValue).OrderBy(t => t).ToList();
            // Listeners are told about the new list even when it is empty.
            OnTimesChanged();
        }

        /// <summary>
        /// Water level draws blue, bed level gray, and every other variable green.
        /// </summary>
        private static Color GetGlobalLineColor(string name)
        {
            switch (name)
            {
                case "zs":
                    return Color.DodgerBlue;
                case "zb":
                    return Color.DimGray;
                default:
                    return Color.ForestGreen;
            }
        }

        private static Color GetPolygonFilleColor(string name)
        {
            switch (name)
            {
                case "zs":
                    return Color.CornflowerBlue;
                default:
                    return Color.ForestGreen;
            }
        }

        private static Color GetPolygonLineColor(string name)
        {
            switch (name)
            {
                case "zs":
                    return Color.DarkBlue;
                default:
                    return Color.DarkGreen;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The delayed handler is disabled and disposed whatever the disposing flag is, so no
            // queued model change reaches the view while it is torn down.
            modelPropertyChangedEventHandler.Enabled = false;
            modelPropertyChangedEventHandler.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the control's size and font scaling; the chart itself is added in
        /// InitializeChartView.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CrossShoreOutputView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CrossShoreOutputView";
            this.Size = new System.Drawing.Size(722, 500);
            this.ResumeLayout(false);
        }
    }
}
