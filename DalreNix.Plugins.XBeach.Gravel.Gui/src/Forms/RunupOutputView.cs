/*
 * Plots a runup output against time and lets the user read an R2% runup value for a chosen time
 * window. Setting Data stores the output, redraws the four series from its owning
 * XBeachGravel1DModel, and subscribes to that model, so that changes to its output store or
 * bathymetry trigger another redraw. Turning CalculateR2Percent on disables zoom and attaches
 * mouse and key handlers. The first left click anchors a rectangle, mouse moves stretch it within
 * the axis range, and the second click computes the statistic over the relative runup samples in
 * the window and logs it. A right click or Escape cancels, and all three endings raise
 * CalculateR2PercentChanged.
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
using log4net;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    /// <summary>
    /// Control to show a <see cref="RunupOutput"/> in a chart and offer some functionality to manipulate the <see cref="RunupOutput"/>.
    /// </summary>
    [ToolboxItem(false)]
    public partial class RunupOutputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// The R2% result and every reason it could not be computed are reported only through this
        /// logger, never in the chart itself.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(RunupOutput));

        /// <summary>
        /// The shown output, or null when Data was set to anything that is not a RunupOutput; Model
        /// is derived from its Owner on every access.
        /// </summary>
        private RunupOutput data;

        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;

        private ChartView chartView1;

        private LineChartSeries runupGaugeLineSeries;

        private LineChartSeries relativeRunupGaugeLineSeries;

        private PointChartSeries zTwoPercentRunupGaugeLineSeries;

        private PointChartSeries rTwoPercentRunupGaugeLineSeries;

        private IRectangleTool rectangleTool;

        /// <summary>
        /// Screen x coordinates in pixels; int.MinValue in firstClickedPosition means no window has
        /// been started yet, which the click and mouse-move handlers test for.
        /// </summary>
        private int secondClickedPosition;
        private int firstClickedPosition;

        private bool isCalculatez2PercentActive;

        public RunupOutputView()
        {
            // Only the output store and bathymetry property names pass the filter, so other model
            // changes do not redraw; a full refresh calls the same method.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged)
            {
                Filter = (o, e) => e.PropertyName == nameof(XBeachGravel1DModel.XBeachOutputNetCdfStore) || e.PropertyName == nameof(XBeachGravel1DModel.Bathymetry),
                FullRefreshEventHandler = ModelPropertyChanged
            };

            InitializeComponent();
            InitializeChartView();

            // Must run after InitializeChartView, because the setter dereferences chartView1 and
            // rebuilds the bottom axis title from the new provider's units.
            CustomDateTimeFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
        }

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
                chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(default(TimeSpan)) + ")";
            }
        }

        private XBeachGravel1DModel Model
        {
            // Null both when no output is shown and when the output's owner is not an
            // XBeachGravel1DModel; every refresh and calculation stops on a null model.
            get { return data == null ? null : data.Owner as XBeachGravel1DModel; }
        }

        /// <summary>
        /// Raised only when the mode ends through user input (Escape, right click or the second
        /// click), not when the property is set from outside.
        /// </summary>
        public event EventHandler<EventArgs> CalculateR2PercentChanged;

        /// <summary>
        /// Whether we are in R2% calculation mode.
        /// </summary>
        public bool CalculateR2Percent
        {
            get
            {
                return isCalculatez2PercentActive;
            }
            set
            {
                isCalculatez2PercentActive = value;
                // Zoom is switched off while selecting so that clicks and drags on the chart build
                // the window instead of zooming.
                chartView1.Zoom.Allow = !value;

                if (isCalculatez2PercentActive)
                {
                    // Resetting both positions to the sentinel makes the next left click start a
                    // fresh window.
                    firstClickedPosition = int.MinValue;
                    secondClickedPosition = int.MinValue;
                    RegisterR2PercentEvents();
                }
                else
                {
                    UnRegisterZ2PercentEvents();
                    // Hides the selection rectangle when leaving the mode, whether it was
                    // cancelled or completed.
                    rectangleTool.Active = false;
                }
            }
        }

        /// <summary>
        /// Attached to KeyUp; only Escape has an effect, cancelling the selection without computing
        /// anything.
        /// </summary>
        private void ChartViewKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null)
                {
                    CalculateR2PercentChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Attached to MouseDown, so a right press cancels and any other button counts as a
        /// selection click.
        /// </summary>
        private void ChartViewClicked(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null)
                {
                    CalculateR2PercentChanged(this, null);
                }
                return;
            }
            if (firstClickedPosition == int.MinValue)
            {
                firstClickedPosition = e.Location.X;
                rectangleTool.Left = firstClickedPosition;
                rectangleTool.Width = 0;
                rectangleTool.Active = true;
            }
            else
            {
                secondClickedPosition = e.Location.X;
                // The statistic is computed before the mode is turned off, while the chart still
                // holds the selected window.
                LogR2Percent(firstClickedPosition, secondClickedPosition);
                CalculateR2Percent = false;
                if (CalculateR2PercentChanged != null)
                {
                    CalculateR2PercentChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Converts the two pixel positions to times through the first chart series, whose x values
        /// are OLE automation dates, so the order of the clicks does not matter. It collects the
        /// relative runup "zs" samples in the window, converts their times to model seconds, and
        /// passes them with the model's mean period to
        /// XBeachGravelHelper.CalculateExceedenceStatistics.
        /// </summary>
        private void LogR2Percent(int firstPosition, int secondPosition)
        {
            if (Model == null || Model.RunupOutput == null || Model.RunupOutput.RelativeRunup == null)
            {
                Log.Warn("No runup output present. Could not calculate an R2% value.");
                return;
            }

            IChartSeries series = chartView1.Chart.Series.FirstOrDefault();
            if (series == null)
            {
                Log.Warn("No data present in figure. Could not calculate R2% runup value.");
                return;
            }

            var firstDateTime = DateTime.FromOADate(series.XScreenToValue(firstPosition < secondPosition ? firstPosition : secondPosition));
            var secondDateTime = DateTime.FromOADate(series.XScreenToValue(firstPosition < secondPosition ? secondPosition : firstPosition));

            DateTime[] times = ((IFunction) GetArgumentByName(Model.RunupOutput.RelativeRunup, "Time")).GetValues<DateTime>().ToArray();
            IVariable zsComponent = Model.RunupOutput.RelativeRunup.Components.FirstOrDefault(c => c.Name == "zs");
            
            if (zsComponent == null)
            {
                Log.Warn("No runup output present. Could not calculate an R2% value.");
                return;
            }
            
            var zsValues = ((IFunction) zsComponent).GetValues<double>();

            // Returns without logging when there are no times or when the time and value counts
            // differ.
            if (!times.Any() || zsValues.Count != times.Length)
            {
                return;
            }

            List<double> exceedenceTimes = new List<double>();
            List<double> exceedenceHeights = new List<double>();
            for (int i = 0; i < times.Length; i++)
            {
                var time = times[i];
                // The window is half open: with bounds at 10:00:00 and 10:05:00, a sample at
                // exactly 10:05:00 is left out.
                if (time >= firstDateTime && time < secondDateTime)
                {
                    exceedenceTimes.Add(Model.DateTime2Seconds(time));
                    exceedenceHeights.Add(zsValues[i]);
                }
            }

            var calculateExceedenceStatistics = XBeachGravelHelper.CalculateExceedenceStatistics(exceedenceTimes.ToArray(),
                                                                                                 exceedenceHeights.ToArray(),
                                                                                                 Model.GetMeanPeriod());

            // A NaN result is taken to mean that the window holds too few waves.
            if (double.IsNaN(calculateExceedenceStatistics))
            {
                Log.Warn("Selected period does not contain enough waves to compute an R2% value.");
                return;
            }

            // The logged bounds are the first and last samples that fell inside the window, not
            // the clicked positions, formatted with the same label provider as the bottom axis.
            var dateTimes = exceedenceTimes.Select(t => Model.Seconds2DateTime(t)).ToArray();
            TimeSpan span = dateTimes.Max() - dateTimes.Min();
            string minDateTimeString = CustomDateTimeFormatProvider.GetLabel(dateTimes.Min(), span);
            string maxDateTimeString = CustomDateTimeFormatProvider.GetLabel(dateTimes.Max(), span);
            Log.InfoFormat("R2% value between {0} and {1} is {2}", minDateTimeString, maxDateTimeString, calculateExceedenceStatistics.ToString("0.####"));
        }

        /// <summary>
        /// Returns null when no argument has the given name.
        /// </summary>
        private IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Does nothing until a first click exists. Otherwise it orders the anchor and the cursor
        /// into left and right edges and clamps each to the bottom axis range, so the rectangle
        /// never extends past the plotted interval.
        /// </summary>
        private void ChartViewMouseMoved(object sender, MouseEventArgs e)
        {
            if (firstClickedPosition == int.MinValue)
            {
                return;
            }

            int secondPosition = e.Location.X;
            int left = firstClickedPosition < secondPosition ? firstClickedPosition : secondPosition;
            int right = firstClickedPosition < secondPosition ? secondPosition : firstClickedPosition;

            IChartSeries series = chartView1.Chart.Series.FirstOrDefault();
            if (series != null)
            {
                if (series.XScreenToValue(left) < chartView1.Chart.BottomAxis.Minimum)
                {
                    left = XValueToScreen(chartView1.Chart.BottomAxis.Minimum);
                }

                if (series.XScreenToValue(right) > chartView1.Chart.BottomAxis.Maximum)
                {
                    right = XValueToScreen(chartView1.Chart.BottomAxis.Maximum);
                }
            }
            rectangleTool.Left = left;
            rectangleTool.Width = right - left;
        }

        /// <summary>
        /// Maps an axis value linearly onto the chart bounds and rounds up: with bounds from 50 to
        /// 450, axis 0 to 10 and x = 2.5, it returns 50 + 400 * 0.25 = 150.
        /// </summary>
        private int XValueToScreen(double x)
        {
            double min = chartView1.Chart.BottomAxis.Minimum;
            double max = chartView1.Chart.BottomAxis.Maximum;
            return (int)Math.Ceiling(chartView1.Chart.ChartBounds.Left + ((chartView1.Chart.ChartBounds.Right - chartView1.Chart.ChartBounds.Left) * ((x - min) / (max - min))));
        }

        /// <summary>
        /// The three handlers are attached only while selecting, so ordinary clicks and keys on the
        /// chart leave the window state untouched.
        /// </summary>
        private void RegisterR2PercentEvents()
        {
            chartView1.KeyUp += ChartViewKeyPressed;
            chartView1.MouseDown += ChartViewClicked;
            chartView1.MouseMove += ChartViewMouseMoved;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing in C#, so this is harmless when the
        /// mode is switched off without having been on.
        /// </summary>
        private void UnRegisterZ2PercentEvents()
        {
            chartView1.MouseDown -= ChartViewClicked;
            chartView1.KeyUp -= ChartViewKeyPressed;
            chartView1.MouseMove -= ChartViewMouseMoved;
        }

        #region IView members
        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                // Unsubscribing has to happen before data is replaced, because Model reads the
                // current data's owner to find the model to detach from.
                if (data != null)
                {
                    UnRegisterEvents();
                }

                data = value as RunupOutput;
                // Runs even for a null or non-runup value, so the chart is cleared instead of
                // keeping the previous output's lines.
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

        #endregion

        #region ICompositeView members

        /// <summary>
        /// A new list is built on each call, so changes made to the returned list are not kept.
        /// </summary>
        public IEventedList<IView> ChildViews
        {
            get
            {
                return new EventedList<IView>()
                    {
                        chartView1
                    };
            }
        }

        public bool HandlesChildViews
        {
            get { return true; }
        }

        public void ActivateChildView(IView childView)
        {
        }

        #endregion

        #region NotifcationEvents
        /// <summary>
        /// Subscribes to the owning model rather than to the output, so redraws follow model
        /// changes only.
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

        /// <summary>
        /// Refreshes the gui when there are changes in the underlying model (but not in the <see cref="RunupOutput"/>).
        /// </summary>
        [InvokeRequired]
        private void ModelPropertyChanged(object sender, EventArgs eventArgs)
        {
            RefreshView();
        }
        #endregion

        #region Visual Representation

        private void InitializeChartView()
        {
            // The chart starts with its own elapsed-seconds label provider; the constructor then
            // assigns another one through CustomDateTimeFormatProvider.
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

            chartView1.Title = "";
            chartView1.Chart.AllowSeriesTypeChange = false;
            chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(default(TimeSpan)) + ")";
            chartView1.Chart.LeftAxis.Title = "Height [m]";
            runupGaugeLineSeries = new LineChartSeries
                                       {
                                           Width = 2,
                                           Color = Color.RoyalBlue,
                                           DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
                                           Title = "Runup waterlevel (z)",
                                           ShowInLegend = true,
                                           PointerVisible = false
                                       };
            zTwoPercentRunupGaugeLineSeries = new PointChartSeries
                {
                    Color = Color.RoyalBlue,
                    Title = "Z2%",
                    ShowInLegend = true,
                    LineColor = Color.DimGray,
                    LineVisible = true,
                    Size = 6,
                    Style = PointerStyles.InvTriangle,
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
                    Style = PointerStyles.Circle
                };

            // Order matters: the runup gauge line is first, and both the R2% calculation and the
            // rectangle clamping use the first series to convert screen positions.
            chartView1.Chart.Series.Add(runupGaugeLineSeries);
            chartView1.Chart.Series.Add(relativeRunupGaugeLineSeries);
            chartView1.Chart.Series.Add(zTwoPercentRunupGaugeLineSeries);
            chartView1.Chart.Series.Add(rTwoPercentRunupGaugeLineSeries);
            
            // The rectangle starts hidden and inactive; only the click handler makes it visible,
            // and it cannot be resized by the user.
            rectangleTool = chartView1.NewRectangleTool();
            rectangleTool.AllowResize = false;
            rectangleTool.Active = false;
            rectangleTool.Enabled = false;

            var newRulerTool = chartView1.NewRulerTool();
            // The ruler tool's difference text comes from CreateString, so measurements are shown
            // in seconds and meters.
            newRulerTool.DifferenceToString = CreateString;
            newRulerTool.Enabled = true;
            newRulerTool.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Formats a ruler measurement only when dx is a TimeSpan and dy a double, returning an
        /// empty string otherwise; with 90.456 seconds and 0.123 it yields "time difference = 90.46
        /// seconds" and "height difference = 0.12 meter" on two lines, using the invariant
        /// culture's decimal point.
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (dx is TimeSpan && dy is double)
            {
                string distancePart, heightPart;
                distancePart = ((TimeSpan)dx).TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
                heightPart = ((double)dy).ToString("0.##", CultureInfo.InvariantCulture);

                return string.Format("time difference = {0} seconds" + Environment.NewLine +
                                     "height difference = {1} meter",
                                     distancePart, heightPart);
            }
            return "";
        }

        private void RefreshView()
        {
            // All four series are cleared first, so stale lines disappear even when the model
            // turns out to be incomplete.
            runupGaugeLineSeries.Clear();
            relativeRunupGaugeLineSeries.Clear();
            zTwoPercentRunupGaugeLineSeries.Clear();
            rTwoPercentRunupGaugeLineSeries.Clear();

            // Needs both the runup gauge and the runup output; the two-percent series additionally
            // require their own functions.
            if (Model == null
                || Model.RunupGauge == null
                || Model.RunupOutput == null)
            {
                return;
            }

            RefreshRunupLineSeries();
            RefreshTwoPercentLineSeries();
        }

        private void RefreshRunupLineSeries()
        {
            // The gauge and the relative runup are read against their own Time arguments, so the
            // two lines may have different numbers of points.
            DateTime[] dates = ((IFunction)GetArgumentByName(Model.RunupGauge, "Time")).GetValues<DateTime>().ToArray();
            SetLineSeriesValues(runupGaugeLineSeries, Model.RunupGauge, "zs", dates);

            DateTime[] relativeDates = ((IFunction)GetArgumentByName(Model.RunupOutput.RelativeRunup, "Time")).GetValues<DateTime>().ToArray();
            SetLineSeriesValues(relativeRunupGaugeLineSeries, Model.RunupOutput.RelativeRunup, "zs", relativeDates);
        }

        private void RefreshTwoPercentLineSeries()
        {
            // Only Z2PercentRunup is checked here; a missing component in the relative function is
            // handled by SetLineSeriesValues returning early.
            if (Model.RunupOutput == null || Model.RunupOutput.Z2PercentRunup == null)
            {
                return;
            }
            // No times are passed here, so SetLineSeriesValues takes them from the component's
            // DateTime argument.
            SetLineSeriesValues(zTwoPercentRunupGaugeLineSeries, Model.RunupOutput.Z2PercentRunup, "z2%");
            SetLineSeriesValues(rTwoPercentRunupGaugeLineSeries, Model.RunupOutput.Z2PercentRunupRelative, "z2% (relative)");
        }

        /// <summary>
        /// Appends the named component's values against the times and returns silently when the
        /// component is missing, there are no times, or the counts differ. Entries whose value is
        /// NaN or whose time is DateTime.MaxValue are skipped: values [1.2, NaN, 1.5] against [t0,
        /// t1, t2] add only the points at t0 and t2.
        /// </summary>
        private void SetLineSeriesValues(IChartSeries series, IFunction function, string componentName, IList<DateTime> times = null)
        {
            IVariable component = function.Components.FirstOrDefault(c => c.Name == componentName);
            if (component == null)
            {
                return;
            }
            if (times == null)
            {
                // The component is expected to have a DateTime argument; First throws if it has
                // none.
                times = ((IFunction)((IFunction)component).Arguments.First(a => a.ValueType == typeof(DateTime))).GetValues<DateTime>().ToArray();
            }

            if (!times.Any())
            {
                return;
            }

            var values = ((IFunction)component).GetValues<double>().ToArray();

            if (times.Count != values.Length)
            {
                return;
            }

            for (int i = 0; i < times.Count; i++)
            {
                if (double.IsNaN(values[i]) || times[i] == DateTime.MaxValue)
                {
                    continue;
                }
                series.Add(times[i], values[i]);
            }
        }

        #endregion
    }
}
