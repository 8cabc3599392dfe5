/*
 * A WinForms control that shows wave spectrum inputs as an editable table in the lower pane and
 * draws the selected rows as spectra on a chart in the upper pane. Setting Data detaches from the
 * old list's PropertyChanged, rebinds the table to the new list's SpectrumList, redraws the chart
 * and then attaches to the new list. Both a table selection change and a property change on the
 * list lead to RefreshChart. RefreshChart turns each selected condition into frequency and PSD
 * points through WavesInputViewHelper and plots them on a line series cached per list index. Cell
 * edits pass through InputValidator, which is switched off by validateTableInput while the table
 * is being rebound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Table;
using ObraZo.Functions.Generic;
using ObraZo.Utils.Collections.Generic;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;

// ReSharper disable CheckNamespace
namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms

    // ReSharper restore CheckNamespace
{
    /// <summary>
    /// View which shows table with wave inputs and chart displaying selected wave inputs
    /// </summary>
    public class WavesInputView : UserControl, ICompositeView
    {
        /// <summary>
        /// Series cache keyed by position in SpectrumList, not by condition object. RefreshChart
        /// empties and reuses these series, so a row keeps the same series and title across
        /// redraws.
        /// </summary>
        private readonly Dictionary<int, LineChartSeries> spectrumLineSeries
            = new Dictionary<int, LineChartSeries>();

        private XBeachWaveInputList data;

        private IContainer components;
        private SplitContainer splitContainer1;
        private TableView tableView1;
        private ChartView chartView1;

        /// <summary>
        /// Wraps the spectrum list of a freshly created list so that ReadOnlyCellFilter has
        /// something to index before Data is set. SetTableData replaces it.
        /// </summary>
        private BindingList<XBeachWaveInputSpectral> waveInputBindingList =
            new BindingList<XBeachWaveInputSpectral>(new XBeachWaveInputList().SpectrumList) { AllowNew = true, RaiseListChangedEvents = true };

        /// <summary>
        /// Cleared by SetTableData during rebinding, and InputValidator then accepts every value.
        /// </summary>
        private bool validateTableInput = true;
        private readonly IEventedList<IView> childViews = new EventedList<IView>();

        public WavesInputView()
        {
            // The designer code must run first, because the Initialize methods below configure
            // controls that it creates.
            InitializeComponent();

            InitializeChartView();

            InitializeTableView();

            childViews.Add(chartView1);

            Image = Resources.Waves_small;
        }

        /// <summary>
        /// Data of the view
        /// </summary>
        public object Data
        {
            get { return data; }
            set
            {
                // Detaching first stops the old list from redrawing the chart after it is
                // replaced. A value that is not an XBeachWaveInputList leaves data null, which
                // gives a read-only empty table and an empty chart.
                UnRegisterEvents();

                data = value as XBeachWaveInputList;

                FillTable();

                RefreshChart();

                RegisterEvents();
            }
        }

        /// <summary>
        /// image of the view
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Should make a[ny] item visible in the view
        /// </summary>
        public void EnsureVisible(object item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// current view info
        /// </summary>
        public ViewInfo ViewInfo { get; set; }

        public IEventedList<IView> ChildViews
        {
            get
            {
                return childViews;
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

        /// <summary>
        /// initializes the table
        /// </summary>
        private void InitializeTableView()
        {
            // This overrides the true set in InitializeComponent, so only the columns below
            // appear. Column names are property names, and ReadOnlyCellFilter and InputValidator
            // match on them.
            tableView1.AutoGenerateColumns = false;
            var timeColumn = tableView1.AddColumn("Time", "Time [s]");
            // Because rows are sorted by time, a row's display index can differ from its position
            // in the list. ReadOnlyCellFilter therefore maps the index back before reading the
            // row.
            timeColumn.SortOrder = ObraZo.Controls.SortOrder.Ascending;
            tableView1.AddColumn("Mode", "Spectrum type");
            tableView1.AddColumn("Gamma", "Gamma");
            tableView1.AddColumn("SignificantWaveHeight", "Hs [m]");
            tableView1.AddColumn("WavePeriod", "Tp [s]");
            tableView1.AddColumn("DirectionalSpreading", "S [-]");
            tableView1.AddColumn("Gamma2", "Gamma (2)");
            tableView1.AddColumn("SignificantWaveHeight2", "Hs (2) [m]");
            tableView1.AddColumn("WavePeriod2", "Tp (2) [s]");
            tableView1.AddColumn("DirectionalSpreading2", "S (2) [-]");

            tableView1.IsEndEditOnEnterKey = true;
            tableView1.AllowColumnFiltering(false);
            tableView1.InputValidator += InputValidator;
            // Read-only cells draw their text in the background colour, so locked second-peak
            // values are not legible.
            tableView1.ReadOnlyCellForeColor = tableView1.ReadOnlyCellBackColor;
            tableView1.SelectionChanged += TableSelectionChanged;
            tableView1.ReadOnlyCellFilter = ReadOnlyCellFilter;
        }

        /// <summary>
        /// filter which decides whether cell is read-only or not
        /// </summary>
        /// <param name="cell">cell to be checked, can't be <c>null</c></param>
        /// <returns><c>true</c> if cell is read only, <c>false</c> otherwise</returns>
        private bool ReadOnlyCellFilter(TableViewCell cell)
        {
            // With no data, or with an empty list, nothing is locked.
            if (data == null || data.SpectrumList.Count == 0)
            {
                return false;
            }

            // For example, if the third stored condition has the earliest time, display row 0 maps
            // to data source index 2.
            int dataSourceIndex = tableView1.GetDataSourceIndexByRowIndex(cell.RowIndex);
            // A negative index means the cell has no bound item, so the cell stays editable.
            if (dataSourceIndex < 0)
            {
                return false;
            }

            XBeachWaveInputSpectral row = waveInputBindingList[dataSourceIndex];
            if (row == null || row.Mode != XBeachSpectrumMode.SinglePeak)
            {
                return false;
            }

            // Only SinglePeak rows lock their second-peak columns. Rows in any other mode stay
            // fully editable.
            return cell.Column.Name == "WavePeriod2"
                || cell.Column.Name == "SignificantWaveHeight2"
                || cell.Column.Name == "SpectrumShape2"
                || cell.Column.Name == "Direction2"
                || cell.Column.Name == "DirectionalSpreading2"
                || cell.Column.Name == "Gamma2";
        }
        private void TableSelectionChanged(object sender, TableSelectionChangedEventArgs e)
        {
            RefreshChart();
        }

        /// <summary>
        /// Validate input in cell that was edited
        /// </summary>
        /// <param name="tableViewCell">cell that contains value</param>
        /// <param name="value">value to validate, note that there is no trim, you have to do it yourself if needed</param>
        /// <returns>validation result about the input value</returns>
        private ObraZo.Utils.Tuple<string, bool> InputValidator(TableViewCell tableViewCell, object value)
        {
            // no table validation is required while the table data is being set
            if (!validateTableInput)
            {
                // default, ok result
                return new ObraZo.Utils.Tuple<string, bool>("", true);
            }
            // The Mode column skips parsing, so its value stays 0. That value passes every check
            // below, because 0 fails only in the Gamma columns.
            double valueAsDouble = 0;

            if (tableViewCell.Column.Name != "Mode")
            {
                // Edited text is parsed with the current culture's number format. Values that
                // arrive already typed as double are taken as they are.
                string valueAsString = value as string;
                if (valueAsString != null)
                {
                    // try parsing double
                    if (!double.TryParse(valueAsString, out valueAsDouble))
                    {
                        return new ObraZo.Utils.Tuple<string, bool>("Value must represent a number", false);
                    }
                }
                else if (value is double)
                {
                    valueAsDouble = (double)value;
                }
                else
                {
                    // check if data type is not supported
                    return
                        new ObraZo.Utils.Tuple<string, bool>(string.Format("Unsupported data type ({0})", value == null ? null : value.GetType()), false);
                }

                // NaN is false in every comparison below, so without this check it would pass all
                // of them.
                if (Double.IsNaN(valueAsDouble))
                {
                    return new ObraZo.Utils.Tuple<string, bool>("NaN is not allowed", false);
                }
            }

            // All values should be positive
            if (valueAsDouble < 0)
            {
                // Only these columns reject negatives, and Time is not among them. A value of
                // exactly 0 is allowed here.
                if (tableViewCell.Column.Name == "SignificantWaveHeight"
                    || tableViewCell.Column.Name == "SignificantWaveHeight2"
                    || tableViewCell.Column.Name == "WavePeriod"
                    || tableViewCell.Column.Name == "WavePeriod2"
                    || tableViewCell.Column.Name == "Direction"
                    || tableViewCell.Column.Name == "Direction2"
                    || tableViewCell.Column.Name == "DirectionalSpreading"
                    || tableViewCell.Column.Name == "DirectionalSpreading2")
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("Value cannot be smaller than 0"), false);
                }
            }

            // Gamma should be higher than 0
            if (tableViewCell.Column.Name == "Gamma"
                || tableViewCell.Column.Name == "Gamma2" )
            {
                // Unlike the columns above, zero is rejected here as well, so 0 fails and 0.1
                // passes.
                if (valueAsDouble <= 0)
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("Gamma should be higher than 0"), false);
                }
            }

            // Height higher than 40?
            if (valueAsDouble > 40)
            {
                // Upper bounds are strict: 40 is accepted and 40.1 is rejected. The same pattern
                // applies to 70 for periods and 360 for directions.
                if (tableViewCell.Column.Name == "SignificantWaveHeight"
                    || tableViewCell.Column.Name == "SignificantWaveHeight2")
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("This value seems unrealistic heigh"), false);
                }
            }

            // Period higher than 70?
            if (valueAsDouble > 70)
            {
                if (tableViewCell.Column.Name == "WavePeriod"
                    || tableViewCell.Column.Name == "WavePeriod2")
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("This value seems unrealistic heigh"), false);
                }
            }

            // Direction higher than 360?
            if (valueAsDouble > 360)
            {
                if (tableViewCell.Column.Name == "Direction"
                    || tableViewCell.Column.Name == "Direction2")
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("Please specify a direction between 0 and 360 degrees"), false);
                }
            }

            // Everything seems to be fine
            return new ObraZo.Utils.Tuple<string, bool>("", true);
        }

        /// <summary>
        /// Initializes the chart view
        /// </summary>
        private void InitializeChartView()
        {
            chartView1.Title = "";
            // The x axis is frequency and the y axis is power spectral density, matching the
            // points produced by WavesInputViewHelper.
            chartView1.Chart.BottomAxis.Title = "Frequency [Hz]";
            chartView1.Chart.LeftAxis.Title = "PSD [m2/Hz]";
            chartView1.Chart.AllowSeriesTypeChange = false;
        }

        /// <summary>
        /// Always creates a new series and stores it under id, replacing any earlier entry. The
        /// title shows id + 1, so index 0 becomes "Wave condition (1)". Constant interpolation
        /// draws the spectrum as steps between points.
        /// </summary>
        private LineChartSeries GetSpectrumLineSeries(int id)
        {
            spectrumLineSeries[id] = new LineChartSeries
                                         {
                                             Color = Color.Black,
                                             PointerVisible = false,
                                             Title = string.Format("Wave condition ({0})", id + 1),
                                             ShowInLegend = true,
                                             Width = 2,
                                             InterpolationType = InterpolationType.Constant,
                                             Tag = id
                                         };

            return spectrumLineSeries[id];
        }

        /// <summary>
        /// Paired with UnRegisterEvents. The Data setter calls them in order around the swap, so
        /// only the current list is subscribed.
        /// </summary>
        private void RegisterEvents()
        {
            if (data != null)
            {
                data.PropertyChanged += WaveInputPropertyChanged;
            }
        }

        private void UnRegisterEvents()
        {
            if (data != null)
            {
                data.PropertyChanged -= WaveInputPropertyChanged;
            }
        }

        /// <summary>
        /// Null data gives a read-only, empty table. Otherwise the table becomes editable, is bound
        /// to the spectrum list and has a repaint scheduled.
        /// </summary>
        private void FillTable()
        {
            if (data == null)
            {
                tableView1.ReadOnly = true;
                SetTableData(null);
                return;
            }

            tableView1.ReadOnly = false;

            SetTableData(data.SpectrumList);

            tableView1.ScheduleRefresh();
        }

        private void SetTableData(IEnumerable<XBeachWaveInputSpectral> tableDataToAdd)
        {
            // Validation is off while the table reloads, so rows loaded into it are not put
            // through InputValidator.
            validateTableInput = false;
            tableView1.Data = null;

            if (tableDataToAdd == null)
            {
                return;
            }

            // BindingList wraps the given list rather than copying it. Table edits, additions and
            // deletions therefore change data.SpectrumList directly, which keeps indexes the same
            // as those used in ReadOnlyCellFilter and RefreshChart. AllowNew lets the table append
            // rows.
            waveInputBindingList = new BindingList<XBeachWaveInputSpectral>(data.SpectrumList)
                                                           {
                                                               AllowNew = true,
                                                               RaiseListChangedEvents = true
                                                           };

            tableView1.Data = waveInputBindingList;
            validateTableInput = true;
        }

        private void RefreshChart()
        {
            // Every redraw starts from an empty chart and emptied series. Series for rows that are
            // no longer selected stay in the cache but are not put back on the chart.
            chartView1.Chart.Series.Clear();
            foreach (var series in spectrumLineSeries.Values)
            {
                series.Clear();
            }

            if (data == null)
            {
                return;
            }

            var selectedConditions = GetSelectedConditions().ToArray();

            if (!selectedConditions.Any())
            {
                return;
            }

            foreach (var selectedCondition in selectedConditions)
            {
                // GetSelectedConditions returns a null entry when nothing is selected or focused,
                // and that entry is skipped here.
                if (selectedCondition == null)
                {
                    continue;
                }

                // Each point is a tuple whose Item1 is the frequency (x) and whose Item2 is the
                // spectral density (y).
                var spectrum = WavesInputViewHelper.CreateDiscretizationFromConditions(selectedCondition);
                // For example, the condition stored third has index 2, so it reuses or creates
                // series 2, titled "Wave condition (3)".
                int index = data.SpectrumList.IndexOf(selectedCondition);
                var lineSeries = (spectrumLineSeries.ContainsKey(index))
                    ? spectrumLineSeries[index]
                    : GetSpectrumLineSeries(index);

                foreach (var point in spectrum)
                {
                    lineSeries.Add(point.Item1, point.Item2);
                }

                // If two selected entries resolve to the same index, they share one series, and
                // this check keeps it from being added twice.
                if (!chartView1.Chart.Series.Contains(lineSeries))
                {
                    chartView1.Chart.Series.Add(lineSeries);
                }
            }
        }

        private IEnumerable<XBeachWaveInputSpectral> GetSelectedConditions()
        {
            // Indices below zero are dropped, and the remaining ones index SpectrumList directly.
            var selectedConditions = tableView1.SelectedRowsIndices
                .Where(i => i > -1)
                .Select(i => data.SpectrumList[i])
                .ToArray();

            if (!selectedConditions.Any())
            {
                // With no selected rows, the focused row is used instead. This gives a one-element
                // array that can hold null when no row is focused.
                return new[] { tableView1.CurrentFocusedRowObject as XBeachWaveInputSpectral };
            }

            return selectedConditions;
        }

        /// <summary>
        /// Any property change reported by the list triggers a full redraw of the selected spectra.
        /// </summary>
        private void WaveInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshChart();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching here stops the list from holding a reference to the disposed control
                // through the handler and from calling RefreshChart on it.
                UnRegisterEvents();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a horizontal split with the chart in the top panel (336 of 502 pixels)
        /// and the table filling the bottom panel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            splitContainer1 = new SplitContainer();
            tableView1 = new TableView();
            chartView1 = new ChartView();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)tableView1).BeginInit();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(chartView1);
            splitContainer1.Panel2.Controls.Add(tableView1);
            splitContainer1.Size = new Size(827, 502);
            splitContainer1.SplitterDistance = 336;
            splitContainer1.TabIndex = 0;
            // 
            // tableView1
            // 
            tableView1.AllowAddNewRow = true;
            tableView1.AllowColumnPinning = true;
            tableView1.AllowColumnSorting = true;
            tableView1.AllowDeleteRow = true;
            tableView1.AutoGenerateColumns = true;
            tableView1.ColumnAutoWidth = false;
            tableView1.Dock = DockStyle.Fill;
            tableView1.EditButtons = true;
            tableView1.HeaderHeigth = -1;
            tableView1.IncludeHeadersOnCopy = false;
            tableView1.InvalidCellBackgroundColor = Color.Tomato;
            tableView1.IsEndEditOnEnterKey = true;
            tableView1.Location = new Point(0, 0);
            tableView1.MultipleCellEdit = true;
            tableView1.MultiSelect = true;
            tableView1.Name = "tableView1";
            tableView1.ReadOnly = false;
            tableView1.ReadOnlyCellBackColor = Color.FromArgb(244, 244, 244);
            tableView1.ReadOnlyCellForeColor = Color.Black;
            tableView1.RowHeight = -1;
            tableView1.RowSelect = false;
            tableView1.RowValidator = null;
            tableView1.ShowRowNumbers = false;
            tableView1.Size = new Size(827, 162);
            tableView1.TabIndex = 0;
            tableView1.UseCenteredHeaderText = false;
            // 
            // chartView1
            // 
            chartView1.AllowPanning = true;
            chartView1.Dock = DockStyle.Fill;
            chartView1.Image = null;
            chartView1.Location = new Point(0, 0);
            chartView1.Name = "";
            chartView1.SelectedPointIndex = -1;
            chartView1.Size = new Size(699, 624);
            chartView1.TabIndex = 0;
            chartView1.Title = "";
            chartView1.WheelZoom = true;
            // 
            // WavesInputView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "WavesInputView";
            Size = new Size(827, 502);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)tableView1).EndInit();
            ResumeLayout(false);
        }
    }
}
