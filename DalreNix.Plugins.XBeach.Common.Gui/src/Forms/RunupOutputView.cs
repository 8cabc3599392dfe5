/*
 * Plots runup time series from an XBeach 1D model on one chart and lets the user pick a time
 * window from which an R2% value is computed and logged. Setting Data swaps the model, moves the
 * property-change subscription to it and rebuilds the chart; RefreshView clears all five series
 * and refills them from RunupGauge and RunupOutput. CalculateR2Percent switches a selection mode
 * on: zoom is disabled, mouse and key handlers are hooked, and a rectangle follows the cursor
 * after the first click. The second click logs the value and switches the mode off again. Both
 * selection handlers convert pixels with the chart's first series, so the order in which series
 * are added matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Charting.Tools;
using ObraZo.Functions;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.XBeach.Common.Models;
using log4net;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    public partial class RunupOutputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Holds Data only when it is an XBeach1DModelBase, otherwise null; a null model leaves the
        /// chart empty and makes LogR2Percent only warn.
        /// </summary>
        private XBeach1DModelBase model;
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;
        private ChartView chartView1;

        // chart-series
        private LineChartSeries runupGaugeXPositionLineSeries;
        private LineChartSeries runupGaugeLineSeries;
        private LineChartSeries relativeRunupGaugeLineSeries;
        private PointChartSeries zTwoPercentRunupGaugeLineSeries;
        private PointChartSeries rTwoPercentRunupGaugeLineSeries;

        private IRectangleTool rectangleTool;
        /// <summary>
        /// Together with firstClickedPosition this holds screen X pixels of the two selection
        /// clicks; int.MinValue means that click has not happened yet.
        /// </summary>
        private int secondClickedPosition;
        private int firstClickedPosition;
        private static readonly ILog Log = LogManager.GetLogger(typeof(RunupOutput));
        /// <summary>
        /// Backing field for CalculateR2Percent; it only records the mode, while the handlers
        /// themselves are hooked and unhooked in the setter.
        /// </summary>
        private bool isCalculatez2PercentActive;

        public RunupOutputView()
        {
            // Only changes to XBeachOutputNetCdfStore or Bathymetry pass the filter, so other
            // model property changes never rebuild the chart; both the normal and the full-refresh
            // path end in ModelPropertyChanged.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged)
                                               {
                                                   Filter = (o, e) => (e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry"),
                                                   FullRefreshEventHandler = ModelPropertyChanged
                                               };
            
            InitializeComponent();
            // Must run before the CustomDateTimeFormatProvider assignment below, because that
            // setter dereferences chartView1.
            InitializeChartView();

            // Sets the time labeling for this view
            CustomDateTimeFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
        }

        /// <summary>
        /// Reads and writes the chart's own provider. Setting it also refreshes the chart and
        /// retitles the bottom axis with the provider's units, so the axis title stays in step with
        /// the labels.
        /// </summary>
        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return chartView1.DateTimeLabelFormatProvider;
            }
            set
            {
                chartView1.DateTimeLabelFormatProvider = value;
                chartView1.Refresh();
                chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits() + ")";
            }
        }

        /// <summary>
        /// Raised with null event args only when the view itself ends the mode (Escape, right click
        /// or the second click), not when the setter is called from outside, so owners can update a
        /// toggle button.
        /// </summary>
        public event EventHandler<EventArgs> CalculateR2PercentChanged;
        public bool CalculateR2Percent
        {
            get
            {
                return isCalculatez2PercentActive;
            }
            set
            {
                isCalculatez2PercentActive = value;
                // Zoom is turned off while selecting so that a left-button drag does not also zoom
                // the chart.
                chartView1.Zoom.Allow = !value;
                if (isCalculatez2PercentActive) {
                    // Both positions go back to the sentinel so that the next left click starts a
                    // new selection instead of completing an old one.
                    firstClickedPosition = int.MinValue;
                    secondClickedPosition = int.MinValue;
                    RegisterR2PercentEvents();
                } else {
                    UnRegisterZ2PercentEvents();
                    // Hides a rectangle that may still be showing from an unfinished selection.
                    rectangleTool.Active = false;
                }
            }
        }

        private void ChartViewKeyPressed(object sender, KeyEventArgs e)
        {
            // Escape cancels the selection without logging anything.
            if (e.KeyData == Keys.Escape) {
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null) {
                    CalculateR2PercentChanged(this, null);
                }
            }
        }

        private void ChartViewClicked(object sender, MouseEventArgs e)
        {
            // A right click cancels the selection; every other button is treated as a selection
            // click.
            if (e.Button == MouseButtons.Right) {
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null) {
                    CalculateR2PercentChanged(this, null);
                }

                return;
            }
            // The first click anchors the rectangle at zero width; ChartViewMouseMoved widens it
            // from there until the second click.
            if (firstClickedPosition == int.MinValue) {
                firstClickedPosition = e.Location.X;
                rectangleTool.Left = firstClickedPosition;
                rectangleTool.Width = 0;
                rectangleTool.Active = true;
            } else {
                secondClickedPosition = e.Location.X;
                // The clicks may come in either order; LogR2Percent sorts them itself.
                LogR2Percent(firstClickedPosition, secondClickedPosition);
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null) {
                    CalculateR2PercentChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Turns two pixel positions into a time window and logs the R2% value for it. Pixels
        /// become chart X values through the first series and then DateTimes via FromOADate; the
        /// smaller pixel always becomes the start, so clicks at 300 then 120 give the window from
        /// pixel 120 to pixel 300. Samples of the relative runup "zs" component inside the window
        /// are converted to seconds and passed, with the model's mean period, to
        /// XBeachHelper.CalculateExceedenceStatistics.
        /// </summary>
        private void LogR2Percent(int firstPosition, int secondPosition)
        {
            if (model == null || model.RunupOutput == null || model.RunupOutput.RelativeRunup == null) {
                Log.Warn("No runup output present. Could not calculate an R2% value.");
                return;
            }

            IChartSeries firstSeries = chartView1.Chart.Series.FirstOrDefault();
            if (firstSeries == null) {
                Log.Warn("No data present in figure. Could not calculate R2% runup value.");
                return;
            }

            // Locates required args and checks if they are present
            DateTime firstDateTime = DateTime.FromOADate(firstSeries.XScreenToValue(firstPosition < secondPosition ? firstPosition : secondPosition));
            DateTime secondDateTime = DateTime.FromOADate(firstSeries.XScreenToValue(firstPosition < secondPosition ? secondPosition : firstPosition));
            // GetArgumentByName returns null when no "Time" argument exists, and that null is
            // dereferenced here without a check.
            DateTime[] times = GetArgumentByName(model.RunupOutput.RelativeRunup, "Time")
                .GetValues<DateTime>().ToArray();
            IVariable runupHeightComponent = model.RunupOutput.RelativeRunup.Components.FirstOrDefault(c => c.Name == "zs");

            if (runupHeightComponent == null) {
                Log.Warn("No runup output present. Could not calculate an R2% value.");
                return;
            }

            // Locates corresponding runup heights based on selected timeframe
            IMultiDimensionalArray<double> values = runupHeightComponent.GetValues<double>();
            // When there are no times, or the time and value counts differ, the method returns
            // silently without a warning.
            if ((times.Any() && values.Count == times.Length)) {
                var runupHeights = new List<double>();
                var relevantTimes = new List<double>();
                for (int index = 0; index < times.Length; index++) {
                    DateTime dateTime = times[index];
                    // The window is half-open: a sample exactly at the start time is included, one
                    // exactly at the end time is not.
                    if ((dateTime >= firstDateTime) && (dateTime < secondDateTime)) {
                        relevantTimes.Add(model.DateTime2Seconds(dateTime));
                        runupHeights.Add(values[new[] {index}]);
                    }
                }

                // Attempts to calculate r2 percent of given timeframe
                double r2Percent = XBeachHelper.CalculateExceedenceStatistics(relevantTimes.ToArray(), runupHeights.ToArray(), model.GetMeanPeriod());
                // A NaN result means the window held too few waves; only a warning is logged.
                if (double.IsNaN(r2Percent)) {
                    Log.Warn("Selected period does not contain enough waves to compute an R2% value.");
                    return;
                }

                // Construct minimum and maximum dates
                DateTime[] constructedTimes = relevantTimes.Select(t => model.Seconds2DateTime(t)).ToArray();
                // Min and max are taken over the selected samples, not the clicked positions, so
                // the logged range shows the data actually used.
                TimeSpan timeSpan = constructedTimes.Max() - constructedTimes.Min();
                string minimalTime = CustomDateTimeFormatProvider.GetLabel(constructedTimes.Min(), timeSpan);
                string maximumTime = CustomDateTimeFormatProvider.GetLabel(constructedTimes.Max(), timeSpan);

                // Log the R2% value
                Log.InfoFormat("R2% value between {0} and {1} is {2}", minimalTime, maximumTime, r2Percent.ToString("0.####"));
            }
        }

        /// <summary>
        /// Returns the first argument with a matching name, or null when there is none.
        /// </summary>
        private IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments
                .FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Does nothing until the first click. Left and right are sorted so that dragging leftwards
        /// also works, and each edge that lies beyond the bottom-axis limits is moved back onto the
        /// limit, so the rectangle never extends past the plotted range.
        /// </summary>
        private void ChartViewMouseMoved(object sender, MouseEventArgs e)
        {
            if (firstClickedPosition == int.MinValue) {
                return;
            }

            int secondPosition = e.Location.X;
            int leftPosition = firstClickedPosition < secondPosition ? firstClickedPosition : secondPosition;
            int rightPosition = firstClickedPosition < secondPosition ? secondPosition : firstClickedPosition;
            IChartSeries firstSeries = chartView1.Chart.Series.FirstOrDefault();

            if (firstSeries != null) {
                if (firstSeries.XScreenToValue(leftPosition) < chartView1.Chart.BottomAxis.Minimum) {
                    leftPosition = XValueToScreen(chartView1.Chart.BottomAxis.Minimum);
                }

                if (firstSeries.XScreenToValue(rightPosition) > chartView1.Chart.BottomAxis.Maximum) {
                    rightPosition = XValueToScreen(chartView1.Chart.BottomAxis.Maximum);
                }
            }

            rectangleTool.Left = leftPosition;
            rectangleTool.Width = rightPosition - leftPosition;
        }

        /// <summary>
        /// Maps an axis value linearly onto the pixel span of the chart bounds. For example, with
        /// the axis running from 0 to 100 and bounds from 50 to 450, x = 25 gives 50 + 400 × 0.25 =
        /// 150; Math.Ceiling rounds fractional pixels up.
        /// </summary>
        private int XValueToScreen(double x)
        {
            double min = chartView1.Chart.BottomAxis.Minimum;
            double max = chartView1.Chart.BottomAxis.Maximum;

            int left = chartView1.Chart.ChartBounds.Left;
            int right = chartView1.Chart.ChartBounds.Right;

            return (int) Math.Ceiling(left + (right - left)*((x - min)/(max - min)));
        }

        /// <summary>
        /// Paired with UnRegisterZ2PercentEvents; the same three handlers must be added and removed
        /// together.
        /// </summary>
        private void RegisterR2PercentEvents()
        {
            chartView1.KeyUp += ChartViewKeyPressed;
            chartView1.MouseDown += ChartViewClicked;
            chartView1.MouseMove += ChartViewMouseMoved;
        }

        private void UnRegisterZ2PercentEvents()
        {
            chartView1.MouseDown -= ChartViewClicked;
            chartView1.KeyUp -= ChartViewKeyPressed;
            chartView1.MouseMove -= ChartViewMouseMoved;
        }

        #region ICompositeView Members
        /// <summary>
        /// The old model is unsubscribed before it is replaced, so no further events from it reach
        /// this view; RefreshView then runs even when the new value is null or of another type,
        /// which clears the chart.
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
                RefreshView();

                if (model != null)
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

        bool IView.Visible { get { return Visible; } }

        /// <summary>
        /// Builds a new list on each call; it always contains just the chart view.
        /// </summary>
        public IEventedList<IView> ChildViews
        {
            get
            {
                return new EventedList<IView> { chartView1 };
                
            }
        }

        public bool HandlesChildViews
        {
            get
            {
                return true;
            }
        }

        public void ActivateChildView(IView childView) { }
        #endregion

        private void RegisterEvents()
        {
            if (model != null)
            {
                model.PropertyChanged += modelPropertyChangedEventHandler;

            }
        }
        
        private void UnRegisterEvents()
        {
            if (model != null)
            {
                model.PropertyChanged -= modelPropertyChangedEventHandler;
            }
        }
        
        /// <summary>
        /// Any change that passes the filter rebuilds every series from scratch rather than
        /// updating one series.
        /// </summary>
        [InvokeRequired]
        private void ModelPropertyChanged(object sender, EventArgs eventArgs)
        {
            RefreshView();
        }
        
        private void InitializeChartView()
        {
            // The chart fills the control; panning and wheel zoom are on by default, and the
            // CalculateR2Percent setter turns zoom off while selecting.
            chartView1 = new ChartView
                         {
                             AllowPanning = true,
                             Dock = DockStyle.Fill,
                             SelectedPointIndex = -1,
                             TabIndex = 0,
                             WheelZoom = true,
                             DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider(),
                             Title = ""
                         };
            Controls.Add(chartView1);
            
            // anything may be changed externally since this is an output-chart
            chartView1.Title = "";
            // Users cannot change the series type, so the line and point styles set below stay
            // fixed.
            chartView1.Chart.AllowSeriesTypeChange = false;
            chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits() + ")";
            chartView1.Chart.LeftAxis.Title = "Height [m]";
            chartView1.Chart.RightAxis.Title = "Cross-shore distance [m]";

            runupGaugeLineSeries = new LineChartSeries
                                  {
                                      Width = 2,
                                      Color = Color.RoyalBlue,
                                      DashStyle = DashStyle.Dash,
                                      Title = "Runup waterlevel (z)",
                                      ShowInLegend = true,
                                      PointerVisible = false
                                  };

            // This series uses the right axis (cross-shore distance), while the other series are
            // drawn against the left height axis.
            runupGaugeXPositionLineSeries = new LineChartSeries
                                           {
                                               Width = 2,
                                               Color = Color.Salmon,
                                               DashStyle = DashStyle.Dash,
                                               Title = "Runup gauge position (x)",
                                               ShowInLegend = true,
                                               Visible = true,
                                               VertAxis = VerticalAxis.Right,
                                               PointerVisible = false
                                           };

            // Style Nothing hides the point markers, so only the connecting DimGray line of the
            // Z2% values is drawn.
            zTwoPercentRunupGaugeLineSeries = new PointChartSeries
                                              {
                                                  Color = Color.RoyalBlue,
                                                  Title = "Z2%",
                                                  ShowInLegend = true,
                                                  LineColor = Color.DimGray,
                                                  LineVisible = true,
                                                  Size = 6,
                                                  Style = PointerStyles.Nothing
                                              };

            relativeRunupGaugeLineSeries = new LineChartSeries
                                          {
                                              Width = 2,
                                              Color = Color.DarkGreen,
                                              Title = "Runup height (r)",
                                              ShowInLegend = true,
                                              PointerVisible = false
                                          };

            rTwoPercentRunupGaugeLineSeries = new PointChartSeries
                                              {
                                                  Color = Color.YellowGreen,
                                                  Title = "R2%",
                                                  ShowInLegend = true,
                                                  LineColor = Color.DarkGreen,
                                                  LineVisible = true,
                                                  Size = 6,
                                                  Style = PointerStyles.Rectangle
                                              };

            // Add all series to the chart in required order
            chartView1.Chart.Series.Add(runupGaugeXPositionLineSeries);
            // The gauge-position series is added first and so becomes Series.FirstOrDefault(),
            // which the selection code uses for converting between pixels and values.
            chartView1.Chart.Series.Add(runupGaugeLineSeries);
            chartView1.Chart.Series.Add(relativeRunupGaugeLineSeries);
            chartView1.Chart.Series.Add(zTwoPercentRunupGaugeLineSeries);
            chartView1.Chart.Series.Add(rTwoPercentRunupGaugeLineSeries);

            // Rectangle tool
            rectangleTool = chartView1.NewRectangleTool();
            // The rectangle only marks the selection. It stays inactive until the first click, and
            // resizing is off so the user cannot drag its edges.
            rectangleTool.AllowResize = false;
            rectangleTool.Active = false;
            rectangleTool.Enabled = false;

            // Ruler tool
            IRulerTool rulerTool = chartView1.NewRulerTool();
            // The ruler tool shows measured differences as text through CreateString.
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Formats the ruler readout and returns an empty string unless the start value is a
        /// TimeSpan and the end value a double. For example, 12.5 s and 0.256 give "time difference
        /// = 12.5 seconds" and "height difference = 0.26 meter". The invariant culture always
        /// writes a dot as the decimal separator.
        /// </summary>
        private string CreateString(object startValue, object endValue)
        {
            if (!(startValue is TimeSpan) ||
                !(endValue is double)) {
                return "";
            }

            string difference = ((TimeSpan) startValue).TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
            string delta = ((double) endValue).ToString("0.##", CultureInfo.InvariantCulture);

            return string.Format("time difference = {0} seconds" + Environment.NewLine +
                                 "height difference = {1} meter",
                                 difference, delta);
        }

        private void RefreshView()
        {
            // Clear charts
            runupGaugeLineSeries.Clear();
            runupGaugeXPositionLineSeries.Clear();
            relativeRunupGaugeLineSeries.Clear();
            zTwoPercentRunupGaugeLineSeries.Clear();
            rTwoPercentRunupGaugeLineSeries.Clear();

            // Is model present and is everything set?
            if (model == null || model.RunupGauge == null || model.RunupOutput == null) {
                return;
            }

            RefreshRunupLineSeries();
            RefreshTwoPercentLineSeries();
        }

        private void RefreshRunupLineSeries()
        {
            // Each gauge series uses the gauge's own "Time" argument; the relative runup below
            // uses its own time axis.
            SetLineSeriesValues(runupGaugeLineSeries, model.RunupGauge,
                                "zs",
                                GetArgumentByName(model.RunupGauge, "Time").GetValues<DateTime>().ToArray());

            SetLineSeriesValues(runupGaugeXPositionLineSeries, model.RunupGauge,
                                "xz",
                                GetArgumentByName(model.RunupGauge, "Time").GetValues<DateTime>().ToArray());

            SetLineSeriesValues(relativeRunupGaugeLineSeries, model.RunupOutput.RelativeRunup,
                                "zs",
                                GetArgumentByName(model.RunupOutput.RelativeRunup, "Time").GetValues<DateTime>().ToArray());
        }

        private void RefreshTwoPercentLineSeries()
        {
            // Only Z2PercentRunup is checked; Z2PercentRunupRelative is used below without its own
            // check.
            if ((model.RunupOutput == null) || (model.RunupOutput.Z2PercentRunup == null)) {
                return;
            }

            // No times are passed here, so SetLineSeriesValues takes the component's first
            // DateTime argument as its time axis.
            SetLineSeriesValues(zTwoPercentRunupGaugeLineSeries, model.RunupOutput.Z2PercentRunup, "z2%");
            SetLineSeriesValues(rTwoPercentRunupGaugeLineSeries, model.RunupOutput.Z2PercentRunupRelative, "z2% (relative)");
        }

        /// <summary>
        /// Appends (time, value) points to a series that the caller has already cleared. It leaves
        /// the series unchanged when the component is missing, there are no times, or the time and
        /// value counts differ. NaN values and DateTime.MaxValue times are skipped individually, so
        /// the values [1, NaN, 2] at three valid times plot two points.
        /// </summary>
        private void SetLineSeriesValues(IChartSeries series, IFunction function, string componentName, IList<DateTime> times = null)
        {
            // Gain access to the data
            IVariable component = function.Components.FirstOrDefault(c => c.Name == componentName);
            if (component == null) {
                return;
            }
            times = times ?? component.Arguments.First(a => a.ValueType == typeof (DateTime)).GetValues<DateTime>().ToArray();
            if (!times.Any()) {
                return;
            }
            double[] values = component.GetValues<double>().ToArray();

            // Plot data values
            if (times.Count == values.Length) {
                for (int i = 0; i < times.Count; i++) {
                    if (!double.IsNaN(values[i]) && (times[i] != DateTime.MaxValue)) {
                        series.Add(times[i], values[i]);
                    }
                }
            }
        }
    }
}
