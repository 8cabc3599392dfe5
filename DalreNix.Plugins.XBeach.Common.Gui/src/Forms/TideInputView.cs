/*
 * Edits a tide boundary condition: an offshore water level time series shown in an editable table
 * and a line chart, plus the back boundary water level type and its constant level. Assigning Data
 * detaches from the previous condition, fills every control while validation is paused, then
 * subscribes to PropertyChanged so later changes redraw the chart. The table edits the condition
 * through a function binding list, and cell validation is switched off while the bound function is
 * swapped. The combo box and text box go through a validator manager that first checks the text
 * and then writes it back to the condition. The generate button replaces the series with dialog
 * output, while the import button only raises ImportClicked for outside handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Table;
using ObraZo.Functions;
using ObraZo.Functions.Binding;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Collections.Generic;
using DalreNix.Plugins.XBeach.Common.Gui.Forms.Generic;
using DalreNix.Plugins.XBeach.Common.Gui.Properties;
using DalreNix.Plugins.XBeach.Common.Models;
using Math = System.Math;
using ObraZo.Utils.Aop;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    public class TideInputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Null when no tide condition is shown; most methods then fall back to a disabled or empty
        /// state.
        /// </summary>
        private XBeachTideBoundaryCondition data;
        private readonly ContainerControlValidatorManager validationManager;
        private readonly ToolTip toolTip = new ToolTip();
        private LineChartSeries tideLineSeries;
        private readonly FunctionBindingList tideBindingList;
        /// <summary>
        /// False only while SetTableData swaps the bound function, so InputValidator accepts every
        /// value during that swap.
        /// </summary>
        private bool validateTableInput;

        private IContainer components;
        private SplitContainer splitContainer1;
        private TableView tableView1;
        private TableLayoutPanel tableLayoutPanel1;
        private ComboBox comboBoxBackWaterLevel;
        private TextBox textBoxConstantBackWaterLevel;
        private ChartView chartView1;
        private Button buttonGenerateTide;
        private GroupBox groupBoxBackWaterLevel;
        private Label labelLevel;
        private Label labelMeter;
        private GroupBox groupBoxOffshore;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonImport;
        private PictureBox pictureBoxInfo;

        public TideInputView()
        {
            tideBindingList = new FunctionBindingList(new XBeachTideBoundaryCondition())
            {
                SynchronizeInvoke = tableView1
            };
            InitializeComponent();
            InitializeChartView();
            InitializeTableView();

            // Watches text boxes and combo boxes: ValidateUserInput returns the error text for a
            // control, and CommitUserInput stores the value once it is accepted.
            validationManager = new ContainerControlValidatorManager(this)
            {
                ControlTypes = new[] { typeof(TextBox), typeof(ComboBox) },
                HasValidContent = ValidateUserInput,
                SetValidContentToObject = CommitUserInput
            };

            splitContainer1.Paint += ObraZo.Controls.Swf.WindowsFormsHelper.SplitContainerPaintGrabHandle;
            comboBoxBackWaterLevel.Items.AddRange(new object[] { "Constant", "Variable", "Dry" });
            buttonImport.Click += ButtonImportClicked;
        }

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                // Unsubscribes from the old condition before replacing it, so that object no
                // longer redraws this chart.
                UnRegisterEvents();

                data = value as XBeachTideBoundaryCondition;

                // Validation is paused while values are pushed into the controls, so those
                // programmatic values are neither checked nor written back.
                validationManager.StopValidating();
                RefreshAllControls();
                validationManager.StartValidating();

                RegisterEvents();
            }
        }

        private void RefreshAllControls()
        {
            RefreshChart();
            RefreshTable();

            // With no data the controls show "0" and the first combo entry; otherwise the level is
            // shown with at most four decimals, matching the rounding in CommitUserInput.
            validationManager.SetValueToControl(textBoxConstantBackWaterLevel, data == null ? "0" : data.ConstantBackBoundaryWaterLevel.ToString("0.####"));
            validationManager.SetValueToControl(comboBoxBackWaterLevel, data == null ? 0 : (int)data.BackBoundaryType);
            if (data != null)
            {
                toolTip.SetToolTip(pictureBoxInfo, data.BackBoundaryType.GetExplanation());
            }

            EnableCostantWaterLevelTextBox();
            buttonImport.Enabled = data != null;
        }

        [InvokeRequired]
        private void RefreshTable()
        {
            // Without data the table shows an empty, read-only condition, so it never stays bound
            // to a previously shown object.
            if (data == null)
            {
                tableView1.ReadOnly = true;
                SetTableData(new XBeachTideBoundaryCondition());
            }
            else
            {
                tableView1.ReadOnly = false;
                SetTableData(data);
                tableView1.ScheduleRefresh();
            }
        }

        private void SetTableData(IFunction tableDataToAdd)
        {
            validateTableInput = false;
            tideBindingList.Function = tableDataToAdd;
            validateTableInput = true;
        }

        private void InitializeChartView()
        {
            chartView1.Title = "Tide";
            chartView1.DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
            chartView1.Chart.BottomAxis.Title = "Time";
            chartView1.Chart.LeftAxis.Title = "Elevation [m]";
            chartView1.Chart.AllowSeriesTypeChange = false;

            //tide
            tideLineSeries = new LineChartSeries
                                 {
                                     Color = Color.CornflowerBlue,
                                     PointerColor = Color.FromArgb(180, Color.DarkGray),
                                     PointerLineColor = Color.DimGray,
                                     PointerStyle = PointerStyles.Rectangle,
                                     PointerLineVisible = true,
                                     PointerSize = 4,
                                     Title = "Tide",
                                     ShowInLegend = true,
                                     Width = 2,
                                     InterpolationType = InterpolationType.Constant,
                                     PointerVisible = true,
                                     Tag = "TideSeriesTag"
                                 };

            chartView1.Chart.Series.Add(tideLineSeries);

            var rulerTool = chartView1.NewRulerTool();
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Formats the ruler's measured difference; for example a 90.5 s span and a 0.256 m rise
        /// give "time difference = 90.5 seconds" and "height difference = 0.26 meter" on two lines,
        /// and other value types give "".
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (!(dx is TimeSpan) || !(dy is double))
                return "";

            var dt = ((TimeSpan)dx).TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
            var df = ((double)dy).ToString("0.##", CultureInfo.InvariantCulture);
            return $"time difference = {dt} seconds{Environment.NewLine}height difference = {df} meter";
        }

        private void InitializeTableView()
        {
            tableView1.AutoGenerateColumns = true;
            tableView1.IsEndEditOnEnterKey = true;
            tableView1.AllowColumnFiltering = false;
            
            tableView1.Data = tideBindingList;

            tableView1.InputValidator += InputValidator;
        }

        /// <summary>
        /// Writes an accepted value back to the condition; it does nothing without data, and the
        /// combo box is handled by its selected index rather than its text.
        /// </summary>
        private void CommitUserInput(Control control)
        {
            if (data == null)
            {
                return;
            }

            if (control == comboBoxBackWaterLevel)
            {
                // The combo items are added in enum order, so the selected index is cast straight
                // to BackBoundaryType.
                data.BackBoundaryType = (BackBoundaryType) comboBoxBackWaterLevel.SelectedIndex;
                EnableCostantWaterLevelTextBox();
                toolTip.SetToolTip(pictureBoxInfo, data.BackBoundaryType.GetExplanation());
            }

            double value;
            if (!double.TryParse(control.Text, out value))
            {
                return;
            }

            // Rounded to four decimals, the same precision the text box shows.
            value = Math.Round(value, 4);

            if (control == textBoxConstantBackWaterLevel)
            {
                data.ConstantBackBoundaryWaterLevel = value;
            }
        }

        /// <summary>
        /// The level box and its labels apply only to the Constant back boundary type, and they are
        /// disabled when there is no data.
        /// </summary>
        private void EnableCostantWaterLevelTextBox()
        {
            textBoxConstantBackWaterLevel.Enabled = data != null && data.BackBoundaryType == BackBoundaryType.Constant;
            labelLevel.Enabled = data != null && data.BackBoundaryType == BackBoundaryType.Constant;
            labelMeter.Enabled = data != null && data.BackBoundaryType == BackBoundaryType.Constant;
            
        }

        /// <summary>
        /// Returns an error message for the control's text, or "" when every check passes.
        /// </summary>
        private string ValidateUserInput(Control control)
        {
            double value;
            if (!double.TryParse(control.Text, out value))
            {
                return "Specified value could not be converted to a number.";
            }

            if (double.IsNaN(value))
            {
                return "Specified value should not be NaN";
            }

            // Rounding comes before the range check, so 50.00004 becomes 50 and passes while
            // 50.001 fails.
            value = Math.Round(value, 4);

            if (control == textBoxConstantBackWaterLevel)
            {
                if (value < -50d
                    || value > 50d)
                {
                    return string.Format("The specified value ({0}) seems unrealistic in this context", value.ToString("0.####"));
                }
            }

            return "";
        }

        public Image Image
        {
            get
            {
                return Resources.TideIcon_small;
            }
            set
            {
            }
        }

        public void EnsureVisible(object item)
        {
        }

        public ViewInfo ViewInfo { get; set; }
        /// <summary>
        /// A new list is built on each call and holds only the chart.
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

        public void ActivateChildView(IView childView)
        {
        }

        /// <summary>
        /// Checks a table cell edit before it is committed; only the first two columns are checked,
        /// and the first one must also be zero or more, so "-5" entered as a time is rejected.
        /// </summary>
        private ObraZo.Utils.Tuple<string, bool> InputValidator(TableViewCell tableViewCell, object value)
        {
            if (!validateTableInput) return new ObraZo.Utils.Tuple<string, bool>("", true);

            if (tableViewCell.Column == tableView1.Columns[0] || tableViewCell.Column == tableView1.Columns[1])
            {
                double d;
                var castToString = value as string;
                // Typed text arrives as a string and pasted or converted values can arrive as a
                // double; any other type is refused.
                if (castToString != null)
                {
                    var isDouble = double.TryParse(castToString, out d);
                    if (!isDouble) return new ObraZo.Utils.Tuple<string, bool>("Value must represent a number", false);
                }
                else if (value is double)
                {
                    d = (double)value;
                }
                else
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("Unsupported data type ({0})", value.GetType()), false);
                }

                if (double.IsNaN(d)) return new ObraZo.Utils.Tuple<string, bool>("NaN is not allowed", false);

                if (tableViewCell.Column == tableView1.Columns[0])
                {
                    if (d < 0) return new ObraZo.Utils.Tuple<string, bool>("Time should not be negative. Please specify time in seconds relative to the start of the computation.", false);
                }
            }

            return new ObraZo.Utils.Tuple<string, bool>("", true);
           
        }

        /// <summary>
        /// Redraws the series from the condition's "Time" argument and its first component, leaving
        /// the chart empty when there is no data, no values, or the two arrays differ in length.
        /// </summary>
        private void RefreshChart()
        {
            tideLineSeries.Clear();

            if (data == null)
                return;

            var times = GetArgumentByName(data, "Time").GetValues<double>().ToArray();
            var elevations = data.Components[0].GetValues<double>().ToArray();

            if (times.Length != elevations.Length || times.Length == 0)
                return;

            // Time values are seconds since the start of the run, placed on the chart as offsets
            // from 1970-01-01, so 3600 becomes 01:00 on that day.
            var dateTimes = times.Select(new DateTime(1970, 1, 1).AddSeconds).ToArray();
            
            for (int i = 0; i < dateTimes.Length; i++)
            {
                // NaN levels are skipped, so the line joins the neighbouring valid points.
                if (double.IsNaN(elevations[i])) continue;

                tideLineSeries.Add(dateTimes[i], elevations[i]);
            }
        }

        private IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private void RegisterEvents()
        {
            if (data != null)
            {
                data.PropertyChanged += TideInputPropertyChanged;
            }
        }

        private void UnRegisterEvents()
        {
            if (data != null)
            {
                data.PropertyChanged -= TideInputPropertyChanged;
            }
        }

        /// <summary>
        /// Only the chart is redrawn here, because the table follows the condition through its
        /// binding list.
        /// </summary>
        private void TideInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshChart();
        }

        public event EventHandler<EventArgs> ImportClicked;

        private void ButtonImportClicked(object sender, EventArgs e)
        {
            if (ImportClicked != null)
            {
                ImportClicked(this, e);
            }
        }

        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get
            {
                return chartView1.DateTimeLabelFormatProvider;
            }
            // A null provider is ignored; otherwise the chart takes it and the bottom axis title
            // gains the units it reports.
            set
            {
                if (value == null) return;

                chartView1.DateTimeLabelFormatProvider = value;
                chartView1.Refresh();
                chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits(new TimeSpan()) + ")";

            }
        }

        /// <summary>
        /// Replaces the whole tide series with the dialog's times and levels; a cancelled dialog,
        /// missing data or arrays of unequal length leave the condition unchanged.
        /// </summary>
        private void ButtonGenerateTideClicked(object sender, EventArgs e)
        {
            using (var dialog = new TideGenerationDialog())
            {
                dialog.GenerationControl.CustomDateTimeFormatProvider = CustomDateTimeFormatProvider;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                var times = dialog.Times;
                var levels = dialog.Levels;

                if (data == null || times.Length != levels.Length)
                {
                    return;
                }

                // The condition is cleared first so the new times and levels replace the old
                // values instead of being merged with them.
                data.Clear();

                data.Arguments[0].SetValues(times);
                data.Components[0].SetValues(levels);
                // Generated levels form a time series, so the constant water level option is
                // turned off.
                data.UseConstantWaterLevel = false;
            }

        }

        bool IView.Visible
        {
            get
            {
                return Visible;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the left panel holds the back boundary row above the offshore table
        /// and buttons, and the chart fills the right panel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            splitContainer1 = new SplitContainer();
            groupBoxOffshore = new GroupBox();
            tableView1 = new TableView();
            tableLayoutPanel2 = new TableLayoutPanel();
            buttonGenerateTide = new Button();
            buttonImport = new Button();
            groupBoxBackWaterLevel = new GroupBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            comboBoxBackWaterLevel = new ComboBox();
            textBoxConstantBackWaterLevel = new TextBox();
            labelLevel = new Label();
            labelMeter = new Label();
            pictureBoxInfo = new PictureBox();
            chartView1 = new ChartView();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            groupBoxOffshore.SuspendLayout();
            ((ISupportInitialize)tableView1).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            groupBoxBackWaterLevel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)pictureBoxInfo).BeginInit();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.MinimumSize = new Size(360, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(groupBoxOffshore);
            splitContainer1.Panel1.Controls.Add(groupBoxBackWaterLevel);
            splitContainer1.Panel1MinSize = 265;
            splitContainer1.Panel2.Controls.Add(chartView1);
            splitContainer1.Panel2MinSize = 100;
            splitContainer1.Size = new Size(706, 496);
            splitContainer1.SplitterDistance = 265;
            splitContainer1.TabIndex = 0;
            // 
            // groupBoxOffshore
            // 
            groupBoxOffshore.Controls.Add(tableView1);
            groupBoxOffshore.Controls.Add(tableLayoutPanel2);
            groupBoxOffshore.Dock = DockStyle.Fill;
            groupBoxOffshore.Location = new Point(0, 46);
            groupBoxOffshore.Name = "groupBoxOffshore";
            groupBoxOffshore.Size = new Size(265, 450);
            groupBoxOffshore.TabIndex = 5;
            groupBoxOffshore.TabStop = false;
            groupBoxOffshore.Text = "Offshore water level";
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
            tableView1.IsEndEditOnEnterKey = false;
            tableView1.Location = new Point(3, 16);
            tableView1.MultipleCellEdit = true;
            tableView1.MultiSelect = true;
            tableView1.Name = "tableView1";
            tableView1.ReadOnly = false;
            tableView1.ReadOnlyCellBackColor = Color.FromArgb(244, 244, 244);
            tableView1.ReadOnlyCellForeColor = Color.Black;
            tableView1.RowHeight = -1;
            tableView1.RowSelect = false;
            tableView1.RowValidator = null;
            tableView1.ShowImportExportToolbar = false;
            tableView1.ShowRowNumbers = false;
            tableView1.Size = new Size(259, 395);
            tableView1.TabIndex = 0;
            tableView1.UseCenteredHeaderText = false;
            tableView1.ViewInfo = null;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(buttonGenerateTide, 0, 0);
            tableLayoutPanel2.Controls.Add(buttonImport, 1, 0);
            tableLayoutPanel2.Dock = DockStyle.Bottom;
            tableLayoutPanel2.Location = new Point(3, 411);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            tableLayoutPanel2.Size = new Size(259, 36);
            tableLayoutPanel2.TabIndex = 4;
            // 
            // buttonGenerateTide
            // 
            buttonGenerateTide.Dock = DockStyle.Fill;
            buttonGenerateTide.Location = new Point(3, 3);
            buttonGenerateTide.Name = "buttonGenerateTide";
            buttonGenerateTide.Size = new Size(123, 30);
            buttonGenerateTide.TabIndex = 0;
            buttonGenerateTide.Text = "Generate tide...";
            buttonGenerateTide.UseVisualStyleBackColor = true;
            buttonGenerateTide.Click += ButtonGenerateTideClicked;
            // 
            // buttonImport
            // 
            buttonImport.Dock = DockStyle.Fill;
            buttonImport.Enabled = false;
            buttonImport.Location = new Point(132, 3);
            buttonImport.Name = "buttonImport";
            buttonImport.Size = new Size(124, 30);
            buttonImport.TabIndex = 1;
            buttonImport.Text = "Import...";
            buttonImport.UseVisualStyleBackColor = true;
            // 
            // groupBoxBackWaterLevel
            // 
            groupBoxBackWaterLevel.Controls.Add(tableLayoutPanel1);
            groupBoxBackWaterLevel.Dock = DockStyle.Top;
            groupBoxBackWaterLevel.Location = new Point(0, 0);
            groupBoxBackWaterLevel.Name = "groupBoxBackWaterLevel";
            groupBoxBackWaterLevel.Size = new Size(265, 46);
            groupBoxBackWaterLevel.TabIndex = 2;
            groupBoxBackWaterLevel.TabStop = false;
            groupBoxBackWaterLevel.Text = "Back boundary water level";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 5;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(comboBoxBackWaterLevel, 0, 0);
            tableLayoutPanel1.Controls.Add(textBoxConstantBackWaterLevel, 3, 0);
            tableLayoutPanel1.Controls.Add(labelLevel, 2, 0);
            tableLayoutPanel1.Controls.Add(labelMeter, 4, 0);
            tableLayoutPanel1.Controls.Add(pictureBoxInfo, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(3, 16);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            tableLayoutPanel1.Size = new Size(259, 27);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // comboBoxBackWaterLevel
            // 
            comboBoxBackWaterLevel.Dock = DockStyle.Fill;
            comboBoxBackWaterLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxBackWaterLevel.FormattingEnabled = true;
            comboBoxBackWaterLevel.Location = new Point(3, 3);
            comboBoxBackWaterLevel.Name = "comboBoxBackWaterLevel";
            comboBoxBackWaterLevel.Size = new Size(94, 21);
            comboBoxBackWaterLevel.TabIndex = 0;
            // 
            // textBoxConstantBackWaterLevel
            // 
            textBoxConstantBackWaterLevel.Dock = DockStyle.Fill;
            textBoxConstantBackWaterLevel.Location = new Point(168, 3);
            textBoxConstantBackWaterLevel.Name = "textBoxConstantBackWaterLevel";
            textBoxConstantBackWaterLevel.Size = new Size(44, 20);
            textBoxConstantBackWaterLevel.TabIndex = 1;
            // 
            // labelLevel
            // 
            labelLevel.AutoSize = true;
            labelLevel.Dock = DockStyle.Fill;
            labelLevel.Location = new Point(128, 0);
            labelLevel.Name = "labelLevel";
            labelLevel.Size = new Size(34, 27);
            labelLevel.TabIndex = 2;
            labelLevel.Text = "Level";
            labelLevel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelMeter
            // 
            labelMeter.AutoSize = true;
            labelMeter.Dock = DockStyle.Fill;
            labelMeter.ImageAlign = ContentAlignment.MiddleLeft;
            labelMeter.Location = new Point(218, 0);
            labelMeter.Name = "labelMeter";
            labelMeter.Size = new Size(39, 27);
            labelMeter.TabIndex = 3;
            labelMeter.Text = "[m AD]";
            labelMeter.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pictureBoxInfo
            // 
            pictureBoxInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pictureBoxInfo.Image = Resources.Information_blue_6227_16x16;
            pictureBoxInfo.Location = new Point(103, 3);
            pictureBoxInfo.Name = "pictureBoxInfo";
            pictureBoxInfo.Size = new Size(19, 21);
            pictureBoxInfo.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBoxInfo.TabIndex = 4;
            pictureBoxInfo.TabStop = false;
            // 
            // chartView1
            // 
            chartView1.AllowPanning = true;
            chartView1.Dock = DockStyle.Fill;
            chartView1.Image = null;
            chartView1.Location = new Point(0, 0);
            chartView1.Name = "chartView1";
            chartView1.SelectedPointIndex = -1;
            chartView1.Size = new Size(437, 496);
            chartView1.TabIndex = 0;
            chartView1.Title = "TeeChart";
            chartView1.WheelZoom = true;
            // 
            // TideInputView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            AutoScrollMinSize = new Size(365, 250);
            Controls.Add(splitContainer1);
            Name = "TideInputView";
            Size = new Size(706, 496);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            groupBoxOffshore.ResumeLayout(false);
            ((ISupportInitialize)tableView1).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            groupBoxBackWaterLevel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)pictureBoxInfo).EndInit();
            ResumeLayout(false);
        }
    }
}
