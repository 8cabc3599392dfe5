/*
 * Plots a cross-shore profile chart for a 1D XBeach model at one selected output time. Assigning
 * `Data` (or a relevant model property change) rebuilds everything in a fixed order. First the
 * output times and the shared cross-shore x positions are re-read. Then `plottedTime` is reset and
 * `RefreshView` clears and refills the initial profile, structure, mean-output ranges and the
 * time-dependent lines. Model-dependent series live in a string-keyed dictionary: each key gets
 * its series created and added to the chart once, and later refreshes only clear and refill it.
 * Every fill compares its value count against the shared x positions and draws nothing on a
 * mismatch. A vertical cursor line marks a cross-shore position, and moving it raises
 * `CrossShorePositionChanged`.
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
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    /// <summary>
    /// Shows profiles along the cross-shore position for one moment in time.
    /// </summary>
    public class CrossShoreOutputView : UserControl, ICompositeView, ITimeNavigatable, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Keys are built from the prefixes "meanvariable_", "meanvariable_range_" and
        /// `globalVariableKeyBase`, plus "_upper"/"_lower" for the wave band. Entries are never
        /// removed here, so a series stays in the chart and legend after its first creation, only
        /// emptied by `ClearExistingSeries`.
        /// </summary>
        private readonly Dictionary<string, IChartSeries> chartSeriesDictionary = new Dictionary<string, IChartSeries>();
        private ChartView chartView1;
        private XBeach1DModelBase model;
        private LineChartSeries initialProfileLineSeries;
        private AreaChartSeries structureLineSeries;
        /// <summary>
        /// Output time whose time-dependent data is currently drawn; `RefreshTimeDependentData`
        /// skips its work when the snapped time equals this. `DateTime.MaxValue` is used as
        /// "nothing plotted", which no entry of `Times` can equal because `RefreshTimes` filters
        /// that value out.
        /// </summary>
        private DateTime plottedTime;
        private PointChartSeries runupGaugePointSeries;
        private TimeNavigatableLabelFormatProvider customDateTimeFormatProvider;
        private ICursorLineTool crossShorePositionLineTool;
        /// <summary>
        /// The cursor tool is active only when both this flag and `isSynchronizedOutputView` are
        /// true; the latter starts false, so the cursor is off until a caller sets it.
        /// </summary>
        private bool showCurrentCrossShorePosition = true;
        private bool isSynchronizedOutputView;
        private string globalVariableKeyBase = "globalvariable_";
        /// <summary>
        /// Cross-shore positions shared by every fill method, read from the "globalx" argument of
        /// the first global output variable. A series whose value count differs from this length is
        /// left empty.
        /// </summary>
        private double[] xValues = new double[0];
        /// <summary>
        /// Filtered handler for the model's `PropertyChanged`; only the store and bathymetry
        /// property names pass. Both the normal and full-refresh paths point at
        /// `ModelPropertyChanged`, so either ends in the same full rebuild.
        /// </summary>
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;
        private IRulerTool rulerTool;
        private IContainer components;

        public CrossShoreOutputView()
        {
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(ModelPropertyChanged)
            {
                Filter = (o, e) => (e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry"),
                FullRefreshEventHandler = ModelPropertyChanged
            };

            // The chart and its cursor tool must exist before anything reads
            // `CurrentCrossShorePosition` or calls `EnableCrossShoreTool`, because both
            // dereference the cursor tool.
            InitializeComponent();
            InitializeChartView();

            // Assigning through the property raises `TimesChanged`; the chart's own label provider
            // is set separately in `InitializeChartView`.
            CustomDateTimeFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
        }

        /// <summary>
        /// Current selected position tool value.
        /// </summary>
        public double CurrentCrossShorePosition
        {
            get
            {
                // Reads the cursor directly, so it returns the last position even when no model is
                // loaded.
                return crossShorePositionLineTool.XValue;
            }
            set
            {
                // Without a model with bathymetry the value is dropped and the cursor keeps its
                // old position.
                if (model == null || Model == null || Model.Bathymetry == null) return;
                crossShorePositionLineTool.XValue = value;
                chartView1.Refresh();
            }
        }

        /// <summary>
        /// This event is fired if the output view changes the cross-shore position.
        /// </summary>
        public event EventHandler<EventArgs> CrossShorePositionChanged;

        public object Data
        {
            get
            {
                return model;
            }
            set
            {
                // The old model is unsubscribed before the field is replaced, so its property
                // changes no longer trigger refreshes of this view.
                if (model != null)
                    UnRegisterEvents();
                
                // Any object that is not an `XBeach1DModelBase` becomes null here; the steps below
                // then clear the chart and leave `Times` and `xValues` empty.
                model = value as XBeach1DModelBase;

                if (Model != null && Model.Bathymetry != null)
                    CurrentCrossShorePosition = Model.Bathymetry.XMinimal;
                
                RefreshTimes();
                // Forces `RefreshTimeDependentData` to redraw, since `RefreshView` clears the
                // time-dependent series and they are refilled only when the snapped time differs
                // from `plottedTime`.
                plottedTime = DateTime.MaxValue;

                // A selection made earlier, possibly for another model, is kept; only a missing
                // one is set to the first output time.
                if (!TimeSelectionStart.HasValue && Times != null && Times.Any())
                    TimeSelectionStart = Times.First();

                // Must run before `RefreshView`, because every fill method checks its data length
                // against `xValues`.
                RefreshCrossShorePositions();

                RefreshView();
                EnableCrossShoreTool();

                if (model != null)
                    RegisterEvents();
            }
        }
        
        public Image Image { get; set; }
        
        public void EnsureVisible(object item)
        {
        }
        public ViewInfo ViewInfo { get; set; }
        
        /// <summary>
        /// Builds a new list on every call, holding only the chart view.
        /// </summary>
        public IEventedList<IView> ChildViews
        {
            get
            {
                return new EventedList<IView>
                {
                    chartView1
                };
            }
        }

        public bool HandlesChildViews
        {
            get { return true; }
        }

        /// <summary>
        /// Child activation is a no-op; the chart is the only child and is always shown.
        /// </summary>
        public void ActivateChildView(IView childView) { }

        #region ITimeNavigatable

        /// <summary>
        /// Current start selected time.
        /// </summary>
        public DateTime? TimeSelectionStart { get; private set; }

        /// <summary>
        /// Current end selected time.
        /// </summary>
        public DateTime? TimeSelectionEnd { get; private set; }
        
        /// <summary>
        /// Datetime formatting for axis labels.
        /// </summary>
        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return customDateTimeFormatProvider;
            }
            // Raising `TimesChanged` lets time navigators re-read times and relabel with the new
            // provider, even though the times themselves did not change.
            set
            {
                customDateTimeFormatProvider = value;
                OnTimesChanged();
            }
        }

        /// <summary>
        /// Sets the current time selection and refreshes the time dependent data.
        /// </summary>
        public void SetCurrentTimeSelection(DateTime? start, DateTime? end)
        {
            // Only the start is stored, in line with the single-time `SelectionMode`; `end` is
            // ignored. The redraw happens only if the start snaps to a different output time than
            // `plottedTime`.
            TimeSelectionStart = start;
            RefreshTimeDependentData();
        }

        public event Action CurrentTimeSelectionChanged;

        /// <summary>
        /// Output times of the model.
        /// </summary>
        public IEnumerable<DateTime> Times { get; private set; }

        public event Action TimesChanged;

        /// <summary>
        /// Used to indicate that only one date can be selected.
        /// </summary>
        public TimeSelectionMode SelectionMode
        {
            get
            {
                return TimeSelectionMode.One;
            }
        }

        public SnappingMode SnappingMode
        {
            get
            {
                return SnappingMode.None;
            }
        }
        #endregion

        /// <summary>
        /// Gets the active model.
        /// </summary>
        public XBeach1DModelBase Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Sets whether or not the current cross-shore position is shown.
        /// </summary>
        public bool ShowCurrentCrossShorePosition
        {
            get { return showCurrentCrossShorePosition; }
            set
            {
                showCurrentCrossShorePosition = value;
                EnableCrossShoreTool();
            }
        }

        /// <summary>
        /// Sets whether or not the synchronization tool is active.
        /// </summary>
        public bool IsSynchronizedOutputView
        {
            set
            {
                isSynchronizedOutputView = value;
                EnableCrossShoreTool();
            }
        }

        /// <summary>
        /// The cursor is both shown and interactive only when it is wanted and the view is
        /// synchronized; for example `ShowCurrentCrossShorePosition` true with synchronization off
        /// hides it.
        /// </summary>
        private void EnableCrossShoreTool()
        {
            crossShorePositionLineTool.Active = showCurrentCrossShorePosition && isSynchronizedOutputView;
            crossShorePositionLineTool.Enabled = showCurrentCrossShorePosition && isSynchronizedOutputView;
        }

        private void OnTimesChanged()
        {
            if (TimesChanged != null)
                TimesChanged();
        }

        /// <summary>
        /// Creates the chart with panning, wheel zoom and a ruler tool, then adds the three fixed
        /// series (initial profile, structure, runup gauge). Model-dependent series are appended
        /// later by the Check methods.
        /// </summary>
        private void InitializeChartView()
        {
            
            chartView1 = new ChartView
            {
                AllowPanning = true,
                Dock = DockStyle.Fill,
                SelectedPointIndex = -1,
                TabIndex = 0,
                WheelZoom = true,
                DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider(),
            };
            
            rulerTool = chartView1.NewRulerTool();
            // The ruler's difference text is produced by `CreateString` below.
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
                                               Color = Color.SaddleBrown,
                                               Width = 2,
                                               Title = "Initial profile",
                                               ShowInLegend = true,
                                               PointerVisible = false,
                                           };

            structureLineSeries = new AreaChartSeries
                                      {
                                          Color = Color.Gray,
                                          UseHatch = false,
                                          LineColor = Color.DarkSlateGray,
                                          LineVisible = true,
                                          PointerColor = Color.Salmon,
                                          PointerLineColor = Color.Black,
                                          PointerStyle = PointerStyles.Polygon,
                                          PointerLineVisible = true,
                                          PointerSize = 3,
                                          Title = "Structure",
                                          ShowInLegend = true,
                                          InterpolationType = InterpolationType.Linear,
                                          PointerVisible = true,
                                          Tag = "StructureSeriesTag",
                                      };

            runupGaugePointSeries = new PointChartSeries()
                                        {
                                            Color = Color.ForestGreen,
                                            LineColor = Color.DimGray,
                                            Title = "Runup gauge",
                                            ShowInLegend = true,
                                            Size = 8,
                                            Visible = true,
                                            LineVisible = true,
                                            Style = PointerStyles.Circle
                                        };
            // A vertical dashed line whose x value is the cross-shore position exposed by
            // `CurrentCrossShorePosition`.
            crossShorePositionLineTool = chartView1.NewCursorLineTool(CursorLineToolStyles.Vertical,
                                                                      Color.Coral, 2, DashStyle.Dash);
            crossShorePositionLineTool.ValueChanged += CursorLineToolValueChanged;

            chartView1.Chart.Series.Add(initialProfileLineSeries);
            chartView1.Chart.Series.Add(structureLineSeries);
            chartView1.Chart.Series.Add(runupGaugePointSeries);
        }

        /// <summary>
        /// Formats the ruler difference as dx, dz and their Euclidean length with at most two
        /// decimals and a dot separator. For example dx 3 and dy 4 give "dx = 3", "dz = 4" and
        /// "distance = 5"; 1.236 prints as 1.24. If either argument is not a double, the result is
        /// an empty string.
        /// </summary>
        string CreateString(object dx, object dy)
        {
            if (dx is double && dy is double)
            {
                var x_distance = ((double)dx).ToString("0.##", CultureInfo.InvariantCulture);
                var z_distance = ((double)dy).ToString("0.##", CultureInfo.InvariantCulture);
                var tot_distance = (Math.Sqrt(Math.Pow((double)dx, 2) + Math.Pow((double)dy, 2))).ToString("0.##", CultureInfo.InvariantCulture);
                return string.Format("Distances:"+Environment.NewLine+"  dx = {0} meter"+Environment.NewLine+"  dz = {1} meter"+Environment.NewLine+"  distance = {2} meter", x_distance, z_distance, tot_distance);
            }
            return "";
        }

        [InvokeRequired]
        private void CursorLineToolValueChanged(object sender, EventArgs e)
        {
            // Redraws so the moved cursor line is painted, then notifies listeners with null event
            // args.
            chartView1.Refresh();
            if (CrossShorePositionChanged != null)
                CrossShorePositionChanged(this, null);
        }

        private void RefreshView()
        {
            // The fixed series and every dictionary series are emptied before the model check, so
            // a missing model or bathymetry leaves an empty chart rather than stale data.
            initialProfileLineSeries.Clear();
            structureLineSeries.Clear();
            runupGaugePointSeries.Clear();
            ClearExistingSeries();

            if (model == null || Model == null || Model.Bathymetry == null)
            {
                return;
            }
            
            // Clamps the cursor into the bathymetry range; for example with a range of 0..500 a
            // position of 620 becomes 500 and -10 becomes 0.
            if (CurrentCrossShorePosition < Model.Bathymetry.XMinimal)
                CurrentCrossShorePosition = Model.Bathymetry.XMinimal;
            if (CurrentCrossShorePosition > Model.Bathymetry.XMaximal)
                CurrentCrossShorePosition = Model.Bathymetry.XMaximal;
            RefreshInitialProfileSeries();
            RefreshMeanResultsSeries();
            
            // Callers must reset `plottedTime` beforehand; otherwise this call returns early and
            // the series cleared above stay empty.
            RefreshTimeDependentData();
            
            chartView1.Refresh();
        }

        /// <summary>
        /// For each mean output variable, builds one line per component and one polygon for its
        /// min/max range. For example variable "zs" with a component "max" gives the line key
        /// "meanvariable_zs_max" and the polygon key "meanvariable_range_zs_range".
        /// </summary>
        private void RefreshMeanResultsSeries()
        {
            foreach (var variable in Model.MeanOutputVariables)
            {
                foreach (IVariable component in variable.Components)
                {
                    var key = "meanvariable_" + variable.Name + "_" + component.Name;
                    CheckLineSeriesExists(component, variable.Name, key);
                    FillLineSeriesWithVariable(component, key);
                }

                var polygonKey = "meanvariable_range_" + variable.Name + "_range";
                CheckPolygonSeriesExists(variable, polygonKey);
                FillPolygonSeriesWithVariable(variable, polygonKey);
            }
        }

        /// <summary>
        /// Returns null when the function has no argument with that name.
        /// </summary>
        private static IVariable GetArgumentByName(IFunction variable, string name)
        {
            return variable.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private void RefreshTimeDependentData()
        {
            // `RefreshTimes` always stores a `List`, so this cast succeeds after it has run; any
            // other sequence makes the method return without drawing.
            var timesList = Times as IList<DateTime>;
            if (model == null || Model == null
                || !Model.GlobalOutputVariables.Any()
                || timesList == null || !timesList.Any()
                || !TimeSelectionStart.HasValue)
            {
                return;
            }

            // Snaps the selection to the latest output time not after it; with times 0 s, 10 s and
            // 20 s, a selection at 15 s draws 10 s. A selection before the first time yields
            // `default(DateTime)`, and nothing is drawn.
            var currentTime = timesList.LastOrDefault(t => t <= TimeSelectionStart.Value);
            if (currentTime == default(DateTime) || plottedTime == currentTime)
            {
                return;
            }
            // The position in the sorted `Times` list is later used as the index into each
            // variable's Time argument.
            var currentTimeIndex = timesList.IndexOf(currentTime);
            // The wave band needs both the water level "zs" and the wave height "H"; without
            // either, no band series is created.
            if (Model.GlobalOutputVariables.Any(v => v.Name == "zs"))
            {
                if (Model.GlobalOutputVariables.Any(v => v.Name == "H"))
                {
                    var key = globalVariableKeyBase + "HBand";
                    CheckGlobalLineSeriesExists("HBand", key);
                    DrawHBand(key, currentTimeIndex);
                }
            }

            foreach (var variable in Model.GlobalOutputVariables)
            {
                var key = globalVariableKeyBase + variable.Name;
                CheckGlobalLineSeriesExists(variable.Name, key);
                FillGlobalLineSeriesWithTime(variable, currentTimeIndex, key);
            }

            RefreshRunupSeries(currentTime);

            // Stored only after a successful draw, so an early return keeps the previous time and
            // a later call retries.
            plottedTime = currentTime;
        }

        private void RefreshRunupSeries(DateTime currentTime)
        {
            runupGaugePointSeries.Clear();
            // The point stays cleared when there is no gauge, no numeric value, or no "xz" or "zs"
            // component.
            if (Model.RunupGauge == null || !Model.RunupGauge.GetValues().OfType<double>().Any())
                return;

            var runupXPosComponent = Model.RunupGauge.Components.FirstOrDefault(c => c.Name == "xz");
            var runupYPosComponent = Model.RunupGauge.Components.FirstOrDefault(c => c.Name == "zs");

            if (runupXPosComponent == null || runupYPosComponent == null)
                return;

            var timeArgument = GetArgumentByName(Model.RunupGauge, "Time");
            // Both coordinates are filtered by the exact time value. If no value matches,
            // `FirstOrDefault` yields 0, which places the point at that coordinate.
            var xPointToDraw = runupXPosComponent
                                  .GetValues(new VariableValueFilter<DateTime>(timeArgument, currentTime)) //selected at one time
                                  .OfType<double>()
                                  .FirstOrDefault();

            var yPointToDraw = runupYPosComponent
                                  .GetValues(new VariableValueFilter<DateTime>(timeArgument, currentTime)) //selected at one time
                                  .OfType<double>()
                                  .FirstOrDefault();
            runupGaugePointSeries.Add(xPointToDraw, yPointToDraw);
        }

        /// <summary>
        /// Draws the band of zs ± H/2 at the given time index: for zs 1.0 and H 0.6 the limits are
        /// 1.3 and 0.7. The polygon walks forward along the upper edge and back along the lower
        /// edge to form a closed outline. The two line series only carry pointer markers at the
        /// limits. If either value is NaN, a null point is added in both passes, leaving a gap.
        /// </summary>
        private void DrawHBand(string key, int currentTimeIndex)
        {
            var dataSeries = GetSeries<PolygonChartSeries>(key);
            var lineUpper = GetSeries<LineChartSeries>(key + "_upper");
            var lineLower = GetSeries<LineChartSeries>(key + "_lower");
            
            dataSeries.Clear();
            lineUpper.Clear();
            lineLower.Clear();

            var heightFunction = Model.GlobalOutputVariables.FirstOrDefault(v => v.Name == "H");
            var zsFunction = Model.GlobalOutputVariables.FirstOrDefault(v => v.Name == "zs");

            if (heightFunction == null || zsFunction == null)
                return;

            // Only the first component of each function is read, at the index in the "Time"
            // argument.
            var yValues = zsFunction.Components[0]
                .GetValues(new VariableIndexFilter(
                               GetArgumentByName(zsFunction, "Time"), currentTimeIndex))
                .OfType<double>()
                .ToList();

            var heightValues = heightFunction.Components[0]
                .GetValues(new VariableIndexFilter(
                               GetArgumentByName(heightFunction, "Time"), currentTimeIndex))
                .OfType<double>()
                .ToList();

            // On a length mismatch all three series stay empty, because they were cleared above.
            if (xValues.Length != yValues.Count || xValues.Length != heightValues.Count)
                return;

            for (var i = 0; i < xValues.Length; i++)
            {
                if (double.IsNaN(heightValues[i]) || double.IsNaN(yValues[i]))
                {
                    dataSeries.Add(xValues[i], null);
                    lineUpper.Add(xValues[i], null);
                    lineLower.Add(xValues[i], null);

                }
                else
                {
                    dataSeries.Add(xValues[i], yValues[i] + heightValues[i] / 2);
                    lineUpper.Add(xValues[i], yValues[i] + heightValues[i] / 2);
                    lineLower.Add(xValues[i], yValues[i] - heightValues[i] / 2);
                }
            }

            // The reverse pass supplies the lower edge, so the polygon's point order closes the
            // outline.
            for (var i = xValues.Length - 1; i >= 0; i--)
            {
                if (double.IsNaN(heightValues[i]) || double.IsNaN(yValues[i]))
                {
                    dataSeries.Add(xValues[i], null);
                }
                else
                {
                    dataSeries.Add(xValues[i], yValues[i] - heightValues[i] / 2);
                }
            }
        }

        private void ClearExistingSeries()
        {
            // Keeps keys and chart membership; only the points are removed.
            foreach (var series in chartSeriesDictionary.Values)
            {
                series.Clear();
            }
        }

        private void RefreshInitialProfileSeries()
        {
            // The profile and structure are drawn only with a valid output store and at least one
            // output time. Non-empty `Times` also implies at least one global output variable, so
            // the `First()` below has an element.
            if (Model.XBeachOutputNetCdfStore == null || !Model.XBeachOutputNetCdfStore.IsValidStore(true) || Times == null || !Times.Any())
            {
                return;
            }
            var zbFunction = Model.GlobalOutputVariables.FirstOrDefault(v => v.Name == "zb");
            // The Time argument of the first global variable is used to filter "zb" at the first
            // output time.
            var timeArgument = GetArgumentByName(Model.GlobalOutputVariables.First(), "Time");

            var yValues = zbFunction == null
                              ? new double[0]
                              : zbFunction.GetValues<double>(new VariableValueFilter<DateTime>(timeArgument, Times.First())).ToArray();
            // The length check in the loop condition draws nothing when the bed level count
            // differs from `xValues`, including when there is no "zb" and the array is empty.
            for (int i = 0; i < xValues.Length && yValues.Length == xValues.Length; i++)
            {
                // NaN becomes a null point, leaving a gap in the line instead of a value.
                initialProfileLineSeries.Add(xValues[i], double.IsNaN(yValues[i]) ? null : yValues[i]);
            }

            if (Model != null && Model.Structure != null)
            {
                var structureXValues = Model.Structure.XCoordinates.ToArray();
                var structureYValues = Model.Structure.ZCoordinates.ToArray();

                // Assumes one z coordinate per x coordinate; NaN heights become gaps.
                for (var i = 0; i < structureXValues.Length; i++)
                {
                    structureLineSeries.Add(structureXValues[i],
                                            double.IsNaN(structureYValues[i])
                                                ? null
                                                : structureYValues[i]);
                }
            }
        }

        /// <summary>
        /// Creates a line for one component of a mean variable once per key. Its title combines the
        /// readable variable name with the component name. It starts visible only when the
        /// component name begins with "zs".
        /// </summary>
        private void CheckLineSeriesExists(IVariable variable, string name, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                chartSeriesDictionary[key] = new LineChartSeries
                                                 {
                                                     Color = GetGlobalLineColor(variable.Name),
                                                     Width = 2,
                                                     Title = GetHumanReadableNameFromKey(name) + " (" + variable.Name + ")",
                                                     ShowInLegend = true,
                                                     PointerVisible = false,
                                                     Visible = variable.Name.StartsWith("zs")
                                                 };
                chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            }
        }

        private void FillLineSeriesWithVariable(IVariable variable, string key)
        {
            var chartSeries = GetSeries<LineChartSeries>(key);
            chartSeries.Clear();

            // Takes every value of the component with no time filter, so it must hold exactly one
            // value per cross-shore position.
            var values = variable.GetValues().OfType<double>().ToArray();

            if (xValues.Length != values.Length)
                return;

            for (var i = 0; i < xValues.Length; i++)
            {
                chartSeries.Add(xValues[i], double.IsNaN(values[i]) ? null : values[i]);
            }
        }

        /// <summary>
        /// Range polygons are semi-transparent and closed automatically. Only the "zs" range starts
        /// visible.
        /// </summary>
        private void CheckPolygonSeriesExists(IFunction variable, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                chartSeriesDictionary[key] = new PolygonChartSeries()
                                                 {
                                                     Color = GetPolygonFilleColor(variable.Name),
                                                     LineVisible = true,
                                                     LineColor = GetPolygonLineColor(variable.Name),
                                                     LineWidth = 1,
                                                     Title = GetHumanReadableNameFromKey(variable.Name) + " (range)",
                                                     ShowInLegend = true,
                                                     Transparency = 60,
                                                     AutoClose = true,
                                                     Visible = variable.Name == "zs"
                                                 };
                chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            }
        }

        private void FillPolygonSeriesWithVariable(IFunction variable, string key)
        {
            var chartSeries = GetSeries<PolygonChartSeries>(key);
            chartSeries.Clear();

            // Mean results are read at the last output time, or at the model stop time when there
            // are no output times.
            var stopTime = Times.Any() ? Times.Max() : Model.StopTime;
            // Each mean variable must have components named "min" and "max"; `First` throws when
            // one is missing.
            var minComponent = variable.Components.First(c => c.Name == "min");
            var minTimeArgument = GetArgumentByName(minComponent, "Time");
            var minValues = minComponent.GetValues(new VariableValueFilter<DateTime>(minTimeArgument, stopTime)).OfType<double>().ToArray();

            var maxComponent = variable.Components.First(c => c.Name == "max");
            var maxTimeArgument = GetArgumentByName(maxComponent, "Time");
            var maxValues = maxComponent.GetValues(new VariableValueFilter<DateTime>(maxTimeArgument, stopTime)).OfType<double>().ToArray();

            // If either edge has a different count than `xValues`, the polygon stays empty.
            if (minValues.Length != xValues.Length || maxValues.Length != xValues.Length)
                return;

            for (int i = 0; i < xValues.Length; i++)
            {
                if(minValues.Length == xValues.Length)
                chartSeries.Add(xValues[i], double.IsNaN(minValues[i]) ? null : minValues[i]);
            }
            // Adding the max values in reverse after the min values makes the point order trace a
            // closed band.
            for (int i = xValues.Length - 1; i > -1; i--)
            {
                chartSeries.Add(xValues[i], double.IsNaN(maxValues[i]) ? null : maxValues[i]);
            }

        }

        private void CheckGlobalLineSeriesExists(string variableName, string key)
        {
            if (!chartSeriesDictionary.ContainsKey(key))
            {
                // The wave band key gets three series (fill plus upper and lower markers); every
                // other key gets a single line.
                if (key == globalVariableKeyBase + "HBand")
                {
                    InitializeHBandSeries(variableName, key);
                }
                else
                {
                    // Lines for names starting with "qx", "uu", "Subg" or "sedero" start hidden;
                    // for example "uu" is hidden and "zs" is shown.
                    chartSeriesDictionary[key] = new LineChartSeries
                    {
                        Color = GetGlobalLineColor(variableName),
                        Width = 2,
                        Title = GetHumanReadableNameFromKey(variableName),
                        ShowInLegend = true,
                        PointerVisible = false,
                        Visible = !(variableName.StartsWith("qx") || variableName.StartsWith("uu") || variableName.StartsWith("Subg") || variableName.StartsWith("sedero"))
                    };
                    chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
                }
            }
        }

        /// <summary>
        /// Registers the fill polygon under the key and the two marker lines under "_upper" and
        /// "_lower", the keys `DrawHBand` expects. The marker lines use a transparent line colour
        /// so only their pointers show.
        /// </summary>
        private void InitializeHBandSeries(string variableName, string key)
        {
            chartSeriesDictionary[key] = new PolygonChartSeries
            {
                Color = GetGlobalLineColor(variableName),
                Title = GetHumanReadableNameFromKey(variableName),
                ShowInLegend = true,
                Transparency = 70,
                AutoClose = true,
                Visible = true,
                LineVisible = false,
            };

            chartSeriesDictionary[key + "_upper"] = new LineChartSeries
            {
                Color = Color.Transparent,
                Title = GetHumanReadableNameFromKey(variableName) + " (upper limit)",
                ShowInLegend = true,
                Visible = true,
                PointerVisible = true,
                PointerColor = Color.Purple,
                PointerLineColor = Color.DimGray,
                PointerLineVisible = true,
                PointerStyle = PointerStyles.Circle
            };

            chartSeriesDictionary[key + "_lower"] = new LineChartSeries
            {
                Color = Color.Transparent,
                Title = GetHumanReadableNameFromKey(variableName) + " (lower limit)",
                ShowInLegend = true,
                Visible = true,
                PointerVisible = true,
                PointerColor = Color.Purple,
                PointerLineColor = Color.DimGray,
                PointerLineVisible = true,
                PointerStyle = PointerStyles.Circle
            };

            chartView1.Chart.Series.Add(chartSeriesDictionary[key]);
            chartView1.Chart.Series.Add(chartSeriesDictionary[key + "_upper"]);
            chartView1.Chart.Series.Add(chartSeriesDictionary[key + "_lower"]);
        }

        private void FillGlobalLineSeriesWithTime(IFunction variable, int currentTimeIndex, string key)
        {
            var chartSeries = GetSeries<LineChartSeries>(key);
            chartSeries.Clear();

            // Reads the first component at the given index of the "Time" argument; one value per
            // cross-shore position is expected.
            var values = variable.Components[0]
                             .GetValues(new VariableIndexFilter(
                                            GetArgumentByName(variable, "Time"), currentTimeIndex))
                             .OfType<double>()
                             .ToList();

            if (xValues.Length != values.Count)
                return;

            for (var i = 0; i < xValues.Length; i++)
            {
                chartSeries.Add(xValues[i], double.IsNaN(values[i]) ? null : values[i]);
            }
        }

        /// <summary>
        /// Callers run the matching Check method first; a missing key throws `KeyNotFoundException`
        /// and a series of another type throws `InvalidCastException`.
        /// </summary>
        private TSeries GetSeries<TSeries>(string key) where TSeries : IChartSeries
        {
            return (TSeries)chartSeriesDictionary[key];
        }

        /// <summary>
        /// "HBand" has a fixed label. Other names are looked up in the helper's explanation table,
        /// and unknown names are returned unchanged.
        /// </summary>
        private static string GetHumanReadableNameFromKey(string key)
        {
            if (key == "HBand")
                return "Short wave energy band";

            return XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary.ContainsKey(key)
                       ? XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary[key]
                       : key;
        }

        private void RegisterEvents()
        {
            // Subscribes the delayed handler, not the method directly, so only filtered property
            // changes reach `ModelPropertyChanged`.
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
            // Same order as the `Data` setter: times and positions first, then a forced redraw via
            // the `plottedTime` reset.
            RefreshTimes();
            RefreshCrossShorePositions();
            plottedTime = DateTime.MaxValue;

            // A missing selection or one holding the default date is reset to the first output
            // time, so the snapping in RefreshTimeDependentData can find a time.
            if ((!TimeSelectionStart.HasValue || TimeSelectionStart.Value == default(DateTime)) && Times.Any())
                TimeSelectionStart = Times.First();
            // Rebuilds all series; `EnableCrossShoreTool` then reapplies the cursor state.
            RefreshView();

            EnableCrossShoreTool();
        }

        private void RefreshTimes()
        {
            // Times come from the "Time" argument of the first global output variable. `MaxValue`
            // entries are dropped and the rest sorted ascending. Without a model or variables the
            // list is empty, which makes the time-dependent refresh return early.
            Times = model == null || Model == null || !Model.GlobalOutputVariables.Any()
                        ? new List<DateTime>()
                        : GetArgumentByName(Model.GlobalOutputVariables.First(), "Time")
                              .Values.OfType<DateTime>().Where(t => t != DateTime.MaxValue).OrderBy(t => t).ToList();

            // Raised on every refresh, even when the list is unchanged.
            OnTimesChanged();
        }

        private void RefreshCrossShorePositions()
        {
            if (Model == null)
            {
                // Without a model the positions are emptied, so every fill finds a mismatch or
                // draws nothing.
                xValues = new double[0];
                return;
            }
            var function = Model.GlobalOutputVariables.FirstOrDefault();
            xValues = function == null
                          ? new double[0]
                          : GetArgumentByName(function, "globalx").Values.OfType<double>().ToArray();
        }

        /// <summary>
        /// Colours by variable name: water level blue, wave band orchid, bed level grey, anything
        /// else green.
        /// </summary>
        private static Color GetGlobalLineColor(string name)
        {
            switch (name)
            {
                case "zs":
                    return Color.DodgerBlue;
                case "HBand":
                    return Color.MediumOrchid;
                case "zb":
                    return Color.DimGray;
                default:
                    return Color.ForestGreen;
            }
        }

        /// <summary>
        /// The "zs" range fill is light blue; every other range is green.
        /// </summary>
        private static Color GetPolygonFilleColor(string name)
        {
            if (name == "zs")
                return Color.CornflowerBlue;

            return Color.ForestGreen;
        }

        private static Color GetPolygonLineColor(string name)
        {
            if (name == "zs")
                return Color.DarkBlue;

            return Color.DarkGreen;
        }

        protected override void Dispose(bool disposing)
        {
            // The delayed handler is disabled and disposed on every call, whatever the value of
            // `disposing`.
            modelPropertyChangedEventHandler.Enabled = false;
            modelPropertyChangedEventHandler.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the control's own size and scaling; the chart is added separately by
        /// `InitializeChartView`.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "CrossShoreOutputView";
            Size = new Size(722, 500);
            ResumeLayout(false);
        }

        /// <summary>
        /// Explicit interface member that reports the control's own `Visible` state.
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
