/*
 * Shows time series from an XBeach 1D model's NetCDF point output: a list box of cross-shore
 * positions on the left and a line chart on the right. Setting Data subscribes to the model's
 * PropertyChanged through a delayed, filtered handler. It reads the x positions of type-0 points
 * at the earliest output time, fills the list box and picks a position. Every change of position,
 * from the list box or from CurrentCrossShorePosition, goes through SetCurrentXValue, which snaps
 * the value to a known position, updates the list box and may raise CrossShorePositionChanged.
 * RefreshChart then clears and refills one reusable line series per output component.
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
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Threading;
using DalreNix.Plugins.XBeach.Common.Models;
using log4net;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    public class PointOutputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Null whenever Data is given something other than an XBeach1DModelBase, which makes every
        /// refresh path clear the view.
        /// </summary>
        private XBeach1DModelBase model;

        //we need a flag for when we are changing the current position ourselves, so we do not get an endless loop
        private bool settingCurrentCrossShorePosition;

        /// <summary>
        /// Keyed by "pointvariable_" plus the component name. A series is added to the chart the
        /// first time its key is seen; after that it is only cleared and refilled, never removed.
        /// </summary>
        private readonly Dictionary<string, IChartSeries> lineSeriesDictionary
            = new Dictionary<string, IChartSeries>();

        /// <summary>
        /// Only "XBeachOutputNetCdfStore" and "Bathymetry" notifications pass the filter, but
        /// ModelPropertyChanged itself acts on the output store name alone.
        /// </summary>
        private readonly DelayedEventHandler<PropertyChangedEventArgs> modelPropertyChangedEventHandler;
        /// <summary>
        /// Null until Data is first set, afterwards never null; the order matches the list box
        /// items, so a list box index is also an index into this array.
        /// </summary>
        private double[] crossShorePositions;

        /// <summary>
        /// NaN means no position is selected; otherwise it holds an element of crossShorePositions.
        /// </summary>
        private double currentXValue = double.NaN;

        public PointOutputView()
        {
            // Built before InitializeComponent so the field is ready before any model can be
            // assigned.
            modelPropertyChangedEventHandler = new DelayedEventHandler<PropertyChangedEventArgs>(
                ModelPropertyChanged)
                               {
                                   Filter = (o, e) => e.PropertyName == "XBeachOutputNetCdfStore" || e.PropertyName == "Bathymetry",
                                   FullRefreshEventHandler = ModelPropertyChanged
                               };

            InitializeComponent();

            InitializeChartView();

            // Must follow InitializeComponent, because the list box only exists after it.
            RegisterListboxChanges();
        }

        public double CurrentCrossShorePosition
        {
            get { return currentXValue; }
            set
            {
                // The flag stops SetCurrentXValue from raising CrossShorePositionChanged for a
                // change the caller made itself; a value that matches no known position within
                // 1e-06 ends up as NaN.
                settingCurrentCrossShorePosition = true;

                SetCurrentXValue(value);
                RefreshChart();

                settingCurrentCrossShorePosition = false;
            }
        }

        public event EventHandler<EventArgs> CrossShorePositionChanged;

        public object Data
        {
            get { return model; }
            set
            {
                // Detach from the old model before replacing it so it no longer drives this view.
                if (model != null)
                {
                    UnRegisterEvents();
                }

                model = value as XBeach1DModelBase;
                // Must run before RefreshView, which indexes crossShorePositions with the list box
                // selection.
                SetCrossShorePositions();

                if (crossShorePositions.Any())
                {
                    SetCurrentXValue(crossShorePositions[0]);
                }

                // RefreshView then re-derives the current value from the list box selection that
                // SetCrossShorePositions left behind.
                RefreshView();

                if (model != null)
                {
                    RegisterEvents();
                }
            }
        }

        /// <summary>
        /// Rebuilds the positions and list box items, keeping the previously selected position if
        /// it still exists within 1e-08. For example, 120 selected at index 3 with new positions
        /// [0, 50, 120] selects index 2; otherwise index 0 is chosen. Setting SelectedIndex fires
        /// ListBoxSelectedIndexChanged while a model is set.
        /// </summary>
        private void SetCrossShorePositions()
        {
            if (model == null || model.XBeachOutputNetCdfStore == null)
            {
                crossShorePositions = new double[0];
                // Clear the selection before the items so the handler sees -1 rather than an index
                // into removed items.
                listBoxCrossShorePositions.SelectedIndex = -1;

                listBoxCrossShorePositions.Items.Clear();
                return;
            }

            // Read the old selected position before crossShorePositions is replaced; the bounds
            // checks guard against a list box and array that have gone out of step.
            var currentPosition = (listBoxCrossShorePositions.SelectedIndex > -1) &&
                                          (crossShorePositions != null) &&
                                          crossShorePositions.Any() &&
                                          (listBoxCrossShorePositions.SelectedIndex < crossShorePositions.Length)
                                              // ReSharper disable once PossibleNullReferenceException
                                              ? crossShorePositions[listBoxCrossShorePositions.SelectedIndex]
                                              : double.NaN;
            crossShorePositions = GetPointOutputPositions();

            listBoxCrossShorePositions.Items.Clear();
            // Formats with the current culture, so 12.5 shows as "12.5 [m]". OfType<object> yields
            // the object[] that AddRange needs.
            listBoxCrossShorePositions.Items.AddRange(crossShorePositions.Select(p => p.ToString("0.### [m]")).OfType<object>().ToArray());

            if (!double.IsNaN(currentPosition) && crossShorePositions.Any(p => Math.Abs(p - currentPosition) < 1e-08))
            {
                listBoxCrossShorePositions.SelectedIndex = Array.FindIndex(crossShorePositions, p => Math.Abs(p - currentPosition) < 1e-08);
            }
            else
            {
                listBoxCrossShorePositions.SelectedIndex = crossShorePositions.Any() ? 0 : -1;
            }
        }

        /// <summary>
        /// Needs the "pointoutput" and "pointtypes" functions, an "xz" component and a "Time"
        /// argument, otherwise it returns an empty array. It keeps the xz values whose point type
        /// is 0: types [0, 1, 0] with xz [10, 20, 30] give [10, 30]. If the two arrays differ in
        /// length, the result is empty.
        /// </summary>
        private double[] GetPointOutputPositions()
        {
            if (model == null || model.XBeachOutputNetCdfStore == null)
            {
                return new double[0];
            }
            var pointOutputFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointoutput");
            var pointTypesFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointtypes");

            if (pointOutputFunction == null || pointTypesFunction == null)
            {
                return new double[0];
            }

            var variable = pointOutputFunction.Components.FirstOrDefault(c => c.Name == "xz");
            if (variable == null)
            {
                return new double[0];
            }
            var pointTypes = pointTypesFunction.Components[0].GetValues<double>().ToArray();
            var outputTimes = GetArgumentValues<DateTime>(variable, "Time").ToArray();
            if (outputTimes.Length == 0)
            {
                return new double[0];
            }

            // Positions come from the earliest output time only.
            var xValues = variable.GetValues<double>(new VariableValueFilter<DateTime>(GetArgumentByName(variable, "Time"),
                outputTimes.Min())).ToArray();
            return pointTypes.Length == xValues.Length ? xValues.Where((t, i) => Math.Abs(pointTypes[i]) < 1e-06).ToArray() : new double[0];
        }
        public Image Image { get; set; }

        /// <summary>
        /// Nothing to scroll to; the method is intentionally empty.
        /// </summary>
        public void EnsureVisible(object item)
        {
        }

        public ViewInfo ViewInfo { get; set; }

        /// <summary>
        /// A new list is built on every get, holding only the chart.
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

        public void ActivateChildView(IView childView)
        {
        }

        public XBeach1DModelBase Model
        {
            get { return model; }
        }

        /// <summary>
        /// A null value is ignored. Otherwise the bottom axis title is rebuilt so its unit text
        /// follows the new provider.
        /// </summary>
        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get { return chartView1.DateTimeLabelFormatProvider; }
            set
            {
                if (value == null)
                {
                    return;
                }
                chartView1.DateTimeLabelFormatProvider = value;
                chartView1.Refresh();
                chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits() + ")";
            }
        }

        private void RegisterEvents()
        {
            if (Model == null) return;
            Model.PropertyChanged += modelPropertyChangedEventHandler;
        }

        private void UnRegisterEvents()
        {
            if (Model == null) return;
            Model.PropertyChanged -= modelPropertyChangedEventHandler;
        }

        /// <summary>
        /// The cast assumes PropertyChangedEventArgs, which both handlers in the delayed event
        /// handler receive.
        /// </summary>
        [InvokeRequired]
        private void ModelPropertyChanged(object sender, EventArgs eventArgs)
        {
            var eArgs = (PropertyChangedEventArgs)eventArgs;

            if (model != null && eArgs.PropertyName == "XBeachOutputNetCdfStore")
            {
                SetCrossShorePositions();

                // Only fill in the first position when nothing is selected yet, so an existing
                // selection survives an output reload.
                if (crossShorePositions.Any() && double.IsNaN(currentXValue))
                {
                    SetCurrentXValue(crossShorePositions[0]);
                }

                RefreshView();
            }
        }

        private void InitializeChartView()
        {
            chartView1.Chart.AllowSeriesTypeChange = false;

            chartView1.Title = "";

            chartView1.Chart.Title = "";
            // The axis title is derived from this provider's units, so the two lines must stay in
            // this order.
            chartView1.DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
            chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits() + ")";
            chartView1.Chart.LeftAxis.Title = "Value";

            // The ruler shows the time and value difference between two chart points, formatted by
            // CreateString.
            var rulerTool = chartView1.NewRulerTool();
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Returns an empty string unless dx is a TimeSpan and dy a double. For dx = 90.5 s and dy
        /// = 0.123 it gives "time difference = 90.5 seconds" and, on a new line, "height difference
        /// = 0.12 meter", using the invariant culture.
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (!(dx is TimeSpan) || !(dy is double))
            {
                return "";
            }

            var timeDifference = ((TimeSpan)dx).TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
            var heightDifference = ((double)dy).ToString("0.##", CultureInfo.InvariantCulture);
            return string.Format("time difference = {0} seconds" + Environment.NewLine + "height difference = {1} meter", timeDifference, heightDifference);
        }

        /// <summary>
        /// Derives the current position from the list box selection, falling back to NaN when the
        /// model, bathymetry or positions are missing or the index is out of range, then redraws.
        /// </summary>
        private void RefreshView()
        {
            if (Model == null || Model.Bathymetry == null || !crossShorePositions.Any())
            {
                SetCurrentXValue(double.NaN);
            }
            else if (listBoxCrossShorePositions.SelectedIndex == -1 || listBoxCrossShorePositions.SelectedIndex >= crossShorePositions.Length)
            {
                SetCurrentXValue(double.NaN);
            }
            else
            {
                SetCurrentXValue(crossShorePositions[listBoxCrossShorePositions.SelectedIndex]);
            }

            RefreshChart();
        }

        /// <summary>
        /// Series are cleared first so stale curves disappear even when there is nothing new to
        /// draw; a model without Bathymetry draws nothing.
        /// </summary>
        private void RefreshChart()
        {
            ClearExistingSeries();

            if (Model == null || Model.Bathymetry == null || !crossShorePositions.Any())
            {
                return;
            }
            RefreshPointSeries();

            chartView1.Refresh();
        }

        /// <summary>
        /// Snaps xValue to a position within 1e-06 and returns that stored element, so later exact
        /// comparisons such as IndexOf succeed. NaN input never matches and returns NaN. If several
        /// positions match, the last one wins. crossShorePositions must be non-null here.
        /// </summary>
        private double ValidateCurrentXValue(double xValue)
        {
            if (Model == null || Model.Bathymetry == null)
            {
                return double.NaN;
            }

            double validXValue = double.NaN;

            foreach (double validPosition in crossShorePositions)
            {
                if (Math.Abs(validPosition - xValue) < 1e-06)
                {
                    validXValue = validPosition;
                }
            }

            return validXValue;
        }

        /// <summary>
        /// Does nothing when the snapped value equals the current one. The explicit NaN check is
        /// needed because NaN minus NaN never compares below the tolerance. refreshSlider is false
        /// when the list box itself is the caller, so its selection is not written back.
        /// </summary>
        private void SetCurrentXValue(double xValue, bool refreshSlider = true)
        {
            var validX = ValidateCurrentXValue(xValue);
            if (Math.Abs(currentXValue - validX) < 1e-08 || (double.IsNaN(xValue) && double.IsNaN(currentXValue)))
            {
                return;
            }
            currentXValue = validX;

            if (refreshSlider)
                RefreshCrossShorePositionListBox();

            // The event is sent with null arguments and is suppressed while the
            // CurrentCrossShorePosition setter runs.
            if (!settingCurrentCrossShorePosition && CrossShorePositionChanged != null)
            {
                CrossShorePositionChanged(this, null);
            }
        }

        /// <summary>
        /// Draws one series per pointoutput component, skipping the coordinate components "xz" and
        /// "yz". Times come from the "Time" argument of xz and are reused for every component.
        /// </summary>
        private void RefreshPointSeries()
        {
            var pointOutputFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointoutput");
            var pointTypesFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointtypes");
            
            if (pointOutputFunction == null || pointTypesFunction == null || double.IsNaN(currentXValue))
            {
                return;
            }

            var variable = pointOutputFunction.Components.FirstOrDefault(c => c.Name == "xz");
            if (variable == null)
            {
                return;
            }
            var times = GetArgumentValues<DateTime>(variable, "Time").ToArray();
            if (times.Length == 0)
            {
                return;
            }

            var xValues = variable.GetValues<double>(new VariableValueFilter<DateTime>(GetArgumentByName(variable, "Time"),
                times.Min())).ToArray();
            var pointTypes = pointTypesFunction.Components[0].GetValues<double>().ToArray();
            
            foreach (var comp in pointOutputFunction.Components.Where(c => c.Name != "xz" && c.Name != "yz"))
            {
                var key = "pointvariable_" + comp.Name;
                CheckAndAddLineChartSeries(comp, key);
                FillPointLineSeries(comp, key, times, xValues, pointTypes);
            }
        }

        /// <summary>
        /// Searches the full xz array rather than crossShorePositions, because the "points" filter
        /// needs the index among all points. For example, types [1, 0, 0] with xz [5, 10, 30] and a
        /// current value of 30 give foundIndex 2, while the list box index is 1.
        /// </summary>
        private void FillPointLineSeries(IFunction variable, string key, DateTime[] times, IList<double> xValues, double[] pointTypes)
        {
            var series = lineSeriesDictionary[key];
            series.Clear();

            // A component without time or point values leaves its series empty.
            if (GetArgumentByName(variable,"Time").Values.Count == 0 || GetArgumentByName(variable,"points").Values.Count == 0)
            {
                return;
            }
            int foundIndex = -1;
            for (var i = 0; i < xValues.Count; i++)
            {
                if (Math.Abs(xValues[i] - currentXValue) < 0.0001 && Math.Abs(pointTypes[i]) < 1e-06)
                {
                    foundIndex = i;
                    break;
                }
            }
            var values = variable.Components[0].GetValues<double>(new VariableValueFilter<Double>(GetArgumentByName(variable,"points"), foundIndex)).ToArray();

            // If the filtered values do not line up one-to-one with the times, the series stays
            // empty.
            if (times.Length != values.Length)
            {
                return;
            }
            for (var i = 0; i < times.Length; i++)
            {
                // NaN values and DateTime.MaxValue times are skipped, so gaps show as missing
                // points rather than plotted values.
                if (!double.IsNaN(values[i])&&!(DateTime.MaxValue == times[i]))
                {
                    series.Add(times[i], values[i]);
                }
            }
        }

        /// <summary>
        /// Returns an empty array when the argument is missing, so callers can test Length instead
        /// of null.
        /// </summary>
        private static IEnumerable<TValues> GetArgumentValues<TValues>(IFunction variable, string argumentName)
        {
            var argument = GetArgumentByName(variable, argumentName);
            return argument == null ? new TValues[0] : argument.GetValues<TValues>().ToArray();
        }

        /// <summary>
        /// Returns null when no argument has that name; FillPointLineSeries uses the result without
        /// a null check.
        /// </summary>
        private static IVariable GetArgumentByName(IFunction variable, string argumentName)
        {
            return variable.Arguments.FirstOrDefault(a => a.Name == argumentName);
        }

        /// <summary>
        /// The colour and title come from the component name. The series is added to the chart only
        /// on first creation.
        /// </summary>
        private void CheckAndAddLineChartSeries(IFunction variable, string key)
        {
            if (!lineSeriesDictionary.ContainsKey(key))
            {
                lineSeriesDictionary[key] = new LineChartSeries
                                                {
                                                    Width = 2,
                                                    Color = GetLineColor(variable.Name),
                                                    Title = GetHumanReadableNameFromKey(variable.Name),
                                                    ShowInLegend = true,
                                                    PointerVisible = false,
                                                    Visible = true
                                                };
                chartView1.Chart.Series.Add(lineSeriesDictionary[key]);
            }
        }

        /// <summary>
        /// Falls back to the raw variable name when the explanation dictionary has no entry for it.
        /// </summary>
        private static string GetHumanReadableNameFromKey(string key)
        {
            if(!XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary.ContainsKey(key))
            {
                return key;
            }
            return XBeach1DModelBaseHelper.OutputVariableNamesExplanationDictionary[key];
        }

        /// <summary>
        /// "zs" and "gwlevel" get their own colours; every other component is drawn dark green.
        /// </summary>
        private Color GetLineColor(string name)
        {
            switch (name)
            {
                case "zs": return Color.DodgerBlue;
                case "gwlevel": return Color.SaddleBrown;
                default:
                    return Color.DarkGreen;
            }
        }

        private void ClearExistingSeries()
        {
            foreach (var series in lineSeriesDictionary.Values)
            {
                series.Clear();
            }
        }

        /// <summary>
        /// Moves the list box selection to the current position without firing its handler. IndexOf
        /// can use exact equality because currentXValue is always an element snapped from
        /// crossShorePositions.
        /// </summary>
        private void RefreshCrossShorePositionListBox()
        {
            if (Model == null || !crossShorePositions.Any())
            {
                listBoxCrossShorePositions.SelectedIndex = -1;
                return;
            }

            if (double.IsNaN(ValidateCurrentXValue(currentXValue)))
            {
                SetCurrentXValue(double.NaN);

                SetListBoxValue(-1);
                return;
            }

            SetListBoxValue(crossShorePositions.ToList().IndexOf(currentXValue));
        }

        /// <summary>
        /// The handler is detached while the index is set, so a programmatic selection does not
        /// loop back into SetCurrentXValue and RefreshChart.
        /// </summary>
        private void SetListBoxValue(int index)
        {
            UnRegisterListboxChanges();
            listBoxCrossShorePositions.SelectedIndex = index;
            RegisterListboxChanges();
        }

        private void RegisterListboxChanges()
        {
            listBoxCrossShorePositions.SelectedIndexChanged += ListBoxSelectedIndexChanged;
        }

        private void UnRegisterListboxChanges()
        {
            listBoxCrossShorePositions.SelectedIndexChanged -= ListBoxSelectedIndexChanged;
        }

        /// <summary>
        /// A user selection updates the current value without writing back to the list box, then
        /// redraws the chart.
        /// </summary>
        private void ListBoxSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (Model == null) return;

            var index = listBoxCrossShorePositions.SelectedIndex;

            SetCurrentXValue(index == -1 ? double.NaN : crossShorePositions[index], false);

            RefreshChart();
        }

        protected override void Dispose(bool disposing)
        {
            // We need to remove events for memory management, only disabling events does not suffice, so also disable (this way we lose related events)
            modelPropertyChangedEventHandler.Enabled = false;
            modelPropertyChangedEventHandler.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxCrossShorePositions = new System.Windows.Forms.ListBox();
            this.chartView1 = new ObraZo.Controls.Swf.Charting.ChartView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxCrossShorePositions
            // 
            this.listBoxCrossShorePositions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxCrossShorePositions.FormattingEnabled = true;
            this.listBoxCrossShorePositions.Location = new System.Drawing.Point(3, 16);
            this.listBoxCrossShorePositions.Name = "listBoxCrossShorePositions";
            this.listBoxCrossShorePositions.Size = new System.Drawing.Size(148, 385);
            this.listBoxCrossShorePositions.TabIndex = 0;
            // 
            // chartView1
            // 
            this.chartView1.AllowPanning = true;
            this.chartView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartView1.Image = null;
            this.chartView1.Location = new System.Drawing.Point(154, 0);
            this.chartView1.Name = "chartView1";
            this.chartView1.SelectedPointIndex = -1;
            this.chartView1.Size = new System.Drawing.Size(740, 404);
            this.chartView1.TabIndex = 1;
            this.chartView1.Title = "TeeChart";
            this.chartView1.WheelZoom = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listBoxCrossShorePositions);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(154, 404);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Cross-shore positions [m]";
            // 
            // PointOutputView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartView1);
            this.Controls.Add(this.groupBox1);
            this.Name = "PointOutputView";
            this.Size = new System.Drawing.Size(894, 404);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ListBox listBoxCrossShorePositions;
        private ObraZo.Controls.Swf.Charting.ChartView chartView1;
        private GroupBox groupBox1;

        #region IView Members

        /// <summary>
        /// IView exposes Visible read-only, so this maps it onto the control's Visible property.
        /// </summary>
        bool IView.Visible
        {
            get { return Visible; }
        }

        #endregion
    }
}
