/*
 * Shows a tide boundary condition for editing: a table of time and level pairs, a chart of the
 * same series, and controls for the back boundary water level type and its constant level. Setting
 * Data unhooks the previous object, refreshes every control with validation paused, then
 * subscribes to PropertyChanged so that later changes redraw the chart. Table cells are checked by
 * InputValidator through a binding list, while the text box and combo box are checked and written
 * back by a validator manager. The generate button replaces the series with dialog output, and the
 * import button only raises ImportClicked for the host to handle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Table;
using ObraZo.Functions;
using ObraZo.Functions.Binding;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using DalreNix.Plugins.XBeach.Api.Gui.Forms;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms.Generic;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;
using IRulerTool = ObraZo.Controls.Swf.Charting.Tools.IRulerTool;


namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    public class TideInputView : UserControl, ICompositeView, IXBeachElapsedTimeView
    {
        /// <summary>
        /// Edited object, or null when Data was given something that is not an
        /// XBeachTideBoundaryCondition; every method checks for null before touching it.
        /// </summary>
        private XBeachTideBoundaryCondition data;

        private readonly UserControlValidatorManager validationManager;

        private LineChartSeries tideLineSeries;

        /// <summary>
        /// Links the table to whichever function SetTableData assigns, so the table always edits
        /// the current data or an empty placeholder.
        /// </summary>
        private readonly FunctionBindingList tideBindingList;

        /// <summary>
        /// Table will validate as user enters data when this property is true
        /// </summary>
        //only validate when the user is changing data in the tabel, whe using programmatically we don't want validation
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

        /// <summary>
        /// Shows the explanation of the selected back boundary type over the info icon; it is
        /// updated on refresh and on each combo change.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();

        public TideInputView()
        {
            tideBindingList = new FunctionBindingList(new XBeachTideBoundaryCondition())
            {
                SynchronizeInvoke = tableView1
            };
            // Must run before the two initializers below, which configure controls that the
            // designer code creates.
            InitializeComponent();
            InitializeChartView();

            InitializeTableView();
            // Only TextBox and ComboBox children are watched; a control's value reaches the data
            // only after ValidateUserInput returns an empty string for it.
            validationManager = new UserControlValidatorManager(this)
            {
                ControlTypes = new[]
                {
                    typeof (TextBox),
                    typeof (ComboBox)
                },
                HasValidContent = ValidateUserInput,
                SetValidContentToObject = CommitUserInput
            };

            splitContainer1.Paint += WindowsFormsHelper.SplitContainerPaintGrabHandle;
            // Item order must match the BackBoundaryType values, because the selected index and
            // the enum value are cast into each other.
            comboBoxBackWaterLevel.Items.AddRange(new object[]
            {
                "Constant",
                "Variable",
                "Dry"
            });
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
                // The old object is unhooked before the field changes, so its PropertyChanged no
                // longer redraws this view.
                UnRegisterEvents();

                data = value as XBeachTideBoundaryCondition;

                // Validation is paused so that the values written into the controls by the refresh
                // are not validated and committed back into the data.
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
            // The level is shown with up to four decimals, matching the rounding that
            // CommitUserInput applies.
            validationManager.SetValueToControl(textBoxConstantBackWaterLevel,
                data == null ? "0" : data.ConstantBackBoundaryWaterLevel.ToString("0.####"));
            validationManager.SetValueToControl(comboBoxBackWaterLevel, data == null ? 0 : (int)data.BackBoundaryType);

            if(data != null)
            {
                toolTip.SetToolTip(pictureBoxInfo, data.BackBoundaryType.GetExplanation()); 
            }
            
            EnableCostantWaterLevelTextBox();
            buttonImport.Enabled = data != null;
        }

        [InvokeRequired]
        private void RefreshTable()
        {
            if (data == null)
            {
                // With no data the table binds an empty condition, so it still shows its columns
                // but cannot be edited.
                tableView1.ReadOnly = true;
                SetTableData(new XBeachTideBoundaryCondition());
            }
            else
            {
                tableView1.ReadOnly = false;
                SetTableData(data);
                // When data is present, the table also schedules a redraw after the rebinding.
                tableView1.ScheduleRefresh();
            }
        }

        private void SetTableData(IFunction tableDataToAdd)
        {
            // Turning validation off for the assignment keeps InputValidator from rejecting values
            // while the binding list loads them.
            validateTableInput = false;
            tideBindingList.Function = tableDataToAdd;
            validateTableInput = true;
        }

        private void InitializeChartView()
        {
            chartView1.Title = "Tide";
            // Bottom axis values are DateTimes built by RefreshChart, so a provider is needed to
            // show them as elapsed seconds.
            chartView1.DateTimeLabelFormatProvider = new XBeachGravelElapsedSecondsFormatProvider();
            chartView1.Chart.BottomAxis.Title = "Time";
            chartView1.Chart.LeftAxis.Title = "Elevation [m]";
            chartView1.Chart.AllowSeriesTypeChange = false;

            tideLineSeries = new LineChartSeries
            {
                Color = Color.CornflowerBlue,
                PointerSize = 4,
                Width = 2,
                PointerVisible = true,
                InterpolationType = InterpolationType.Constant,
                PointerColor = Color.FromArgb(180, Color.DarkGray),
                PointerLineColor = Color.DimGray,
                PointerStyle = ObraZo.Controls.Swf.Charting.PointerStyles.Rectangle,
                PointerLineVisible = true,
                Title = "Tide",
                ShowInLegend = true,
                Tag = "TideSeriesTag"
            };
            chartView1.Chart.Series.Add(tideLineSeries);

            // The ruler reports the difference between two points through CreateString.
            var rulerTool = chartView1.NewRulerTool();
            rulerTool.DifferenceToString = CreateString;
            rulerTool.Enabled = true;
            rulerTool.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Builds the ruler text. For example, dx of 90 seconds and dy of 0.256 give "90 seconds"
        /// and "0.26 meter". Inputs of any other type give an empty string.
        /// </summary>
        private string CreateString(object dx, object dy)
        {
            if (!(dx is TimeSpan) || !(dy is double))
            {
                return "";
            }

            var timeDifference = ((TimeSpan) dx).TotalSeconds;
            var timeText = timeDifference.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            var heightText = ((double) dy).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            return string.Format(@"time difference = {0} seconds" + Environment.NewLine + @"height difference = {1} meter",
                timeText, heightText);
        }

        private void InitializeTableView()
        {
            // This runs after InitializeComponent, so it overrides the designer's
            // IsEndEditOnEnterKey of false.
            tableView1.AutoGenerateColumns = true;
            tableView1.IsEndEditOnEnterKey = true;

            tableView1.AllowColumnFiltering(false);

            tableView1.Data = tideBindingList;

            tableView1.InputValidator += InputValidator;
        }

        /// <summary>
        /// Writes a validated control value into the data. A combo change sets the type and updates
        /// the text box state and tooltip; the combo text then fails to parse, so the method
        /// returns before the number branch.
        /// </summary>
        private void CommitUserInput(Control control)
        {
            if (data == null)
            {
                return;
            }
            if (control == comboBoxBackWaterLevel)
            {
                data.BackBoundaryType = (BackBoundaryType)comboBoxBackWaterLevel.SelectedIndex;
                EnableCostantWaterLevelTextBox();
                toolTip.SetToolTip(pictureBoxInfo, data.BackBoundaryType.GetExplanation());
            }

            double doubleToSet;
            if (!double.TryParse(control.Text, out doubleToSet))
            {
                return;
            }
            // Rounds to four decimals, so 1.23456 is stored as 1.2346.
            doubleToSet = Math.Round(doubleToSet, 4);
            if (control == textBoxConstantBackWaterLevel)
            {
                data.ConstantBackBoundaryWaterLevel = doubleToSet;
            }
        }

        /// <summary>
        /// The constant level text box and its two labels are enabled only when data exists and its
        /// type is ConstantInTime.
        /// </summary>
        private void EnableCostantWaterLevelTextBox()
        {
            textBoxConstantBackWaterLevel.Enabled = data != null &&
                                                    data.BackBoundaryType == BackBoundaryType.ConstantInTime;
            labelLevel.Enabled = data != null &&
                                 data.BackBoundaryType == BackBoundaryType.ConstantInTime;
            labelMeter.Enabled = data != null &&
                                 data.BackBoundaryType == BackBoundaryType.ConstantInTime;
        }

        /// <summary>
        /// An empty return means valid, and any other string is shown as the error. The range check
        /// comes after rounding, so 50.00004 rounds to 50 and is accepted.
        /// </summary>
        private string ValidateUserInput(Control control)
        {
            double doubleToValidate;
            if (!double.TryParse(control.Text, out doubleToValidate))
            {
                return "Specified value could not be converted to a number.";
            }

            if (double.IsNaN(doubleToValidate))
            {
                return "Specified value should not be NaN";
            }
            doubleToValidate = Math.Round(doubleToValidate, 4);

            if (control == textBoxConstantBackWaterLevel)
            {
                if (doubleToValidate < -50 || doubleToValidate > 50)
                {
                    return
                        string.Format("The specified value ({0}) seems unrealistic in this context",
                                      doubleToValidate.ToString("0.####"));
                }
            }

            return "";
        }

        #region implemented interfaces
        public Image Image
        {
            get
            {
                return Resources.TideIcon_small;
            }
            set { }
        }

        public void EnsureVisible(object item)
        {
        }

        public ViewInfo ViewInfo { get; set; }

        bool IView.Visible
        {
            get
            {
                return Visible;
            }
        }
        #endregion

        #region ICompositeView

        public IEventedList<IView> ChildViews
        {
            get
            {
                // A new list is built on each call and holds only the chart view.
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
            //nothing special..
        }
        #endregion

        /// <summary>
        /// Returns a message and a validity flag for one cell. Only the first two columns are
        /// checked: the value must be a parsed string or a double and not NaN, and the first column
        /// (time) must not be negative. For example, "-5" in the first column is rejected, while
        /// "-5" in the second column is accepted.
        /// </summary>
        private ObraZo.Utils.Tuple<string, bool> InputValidator(TableViewCell tableViewCell, object value)
        {
            if (!validateTableInput)
            {
                return new ObraZo.Utils.Tuple<string, bool>("", true);
            }

            if (tableViewCell.Column == tableView1.Columns[0] || tableViewCell.Column == tableView1.Columns[1])
            {
                double doubleToValidate;
                if (value is string)
                {
                    if (!double.TryParse((string)value, out doubleToValidate))
                    {
                        return new ObraZo.Utils.Tuple<string, bool>("Value must represent a number", false);
                    }
                }
                else if (value is double)
                {
                    doubleToValidate = (double)value;
                }
                else
                {
                    return new ObraZo.Utils.Tuple<string, bool>(string.Format("Unsupported data type ({0})",value.GetType()), false);
                }

                if (double.IsNaN(doubleToValidate))
                {
                    return new ObraZo.Utils.Tuple<string, bool>("NaN is not allowed", false);
                }

                if (tableViewCell.Column == tableView1.Columns[0] && doubleToValidate < 0)
                {
                    return new ObraZo.Utils.Tuple<string, bool>("Time should not be negative. Please specify time in seconds relative to the start of the computation.", false);
                }
            }

            return new ObraZo.Utils.Tuple<string, bool>("", true);
        }

        private void RefreshChart()
        {
            // The series is cleared first, so when there is no data, or the arrays are empty or
            // differ in length, the chart is left empty.
            tideLineSeries.Clear();

            if (data == null)
            {
                return;
            }

            // Times come from the argument named "Time" and levels from the first component, each
            // as double arrays.
            var currentTime =
                ((IFunction)GetArgumentByName(data, "Time")).GetValues<double>().ToArray();

            var currentData =
                ((IFunction) data.Components[0]).GetValues<double>().ToArray();

            if (currentTime.Length != currentData.Length || currentTime.Length == 0)
            {
                return;
            }

            // Seconds are turned into DateTimes counted from 1970-01-01; for example, 3600 becomes
            // 01:00 on that day. The format provider shows them again as elapsed time.
            var dateTimes = currentTime.Select(d => new DateTime(1970, 1, 1).AddSeconds(d)).ToArray();
            for (int i = 0; i < dateTimes.Length; i++)
            {
                // NaN levels are skipped, so the line runs on from the last valid point.
                if (!double.IsNaN(currentData[i])) 
                {
                    tideLineSeries.Add(dateTimes[i], currentData[i]);
                }
            }
        }

        /// <summary>
        /// Gives null when no argument has that name, and RefreshChart would then fail on the cast.
        /// </summary>
        private IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        #region Register/unregister events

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
        /// Any property change on the data redraws only the chart; the table updates through its
        /// own binding.
        /// </summary>
        private void TideInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshChart();
        }

        #endregion

        #region import/export tide information
        public event EventHandler<EventArgs> ImportClicked;

        /// <summary>
        /// The view does no importing itself; it only passes the click on to subscribers of
        /// ImportClicked.
        /// </summary>
        private void ButtonImportClicked(object sender, EventArgs e)
        {
            if(ImportClicked!=null)
            {
                ImportClicked(this, e);
            }
        }

        /// <summary>
        /// Gets  of the <see cref="TimeNavigatableLabelFormatProvider"/> of the internal <see cref="ChartView"/>.
        /// Can be used to set a custom <see cref="TimeNavigatableLabelFormatProvider"/>. The bottom axis title is set the the units provided by the <see cref="TimeNavigatableLabelFormatProvider"/>
        /// </summary>
        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get 
            {
                return chartView1.DateTimeLabelFormatProvider;
            }
            set 
            {
                // A null value is ignored. A new provider also refreshes the chart and puts its
                // units in the bottom axis title.
                if (value != null)
                {
                    chartView1.DateTimeLabelFormatProvider = value;
                    chartView1.Refresh();
                    chartView1.Chart.BottomAxis.Title = "Time (" + chartView1.DateTimeLabelFormatProvider.GetUnits() + ")";
                }
            }
        }

        #endregion
        
        #region generate tide

        private void ButtonGenerateTideClicked(object sender, EventArgs e)
        {
            using (var tideGenerationDialog = new TideGenerationDialog())
            {
                // The dialog uses the same time format as this chart.
                tideGenerationDialog.GenerationControl.CustomDateTimeFormatProvider = CustomDateTimeFormatProvider;

                var result = tideGenerationDialog.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return;
                }

                //set tide generation dialog data on table
                var times = tideGenerationDialog.Times;
                var levels = tideGenerationDialog.Levels;

                // Nothing changes when the dialog's arrays differ in length or when no data is
                // bound.
                if (times.Length != levels.Length)
                {
                    return;
                }

                if (data == null)
                {
                    return;
                }

                // Existing points are cleared first; the times are then set on the first argument
                // before the levels are set on the first component, so each level lines up with
                // its time.
                data.Clear();

                ((IFunction) data.Arguments[0]).SetValues(times);
                ((IFunction) data.Components[0]).SetValues(levels);

                data.UseConstantWaterLevel = false;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Left panel, fixed at 265 pixels wide: back boundary controls at the top and the offshore
        /// table with its two buttons below them. Right panel: the chart. The import button starts
        /// disabled until RefreshAllControls finds data.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.splitContainer1 = new SplitContainer();
            this.groupBoxOffshore = new GroupBox();
            this.tableView1 = new TableView();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.buttonGenerateTide = new Button();
            this.buttonImport = new Button();
            this.groupBoxBackWaterLevel = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.comboBoxBackWaterLevel = new ComboBox();
            this.textBoxConstantBackWaterLevel = new TextBox();
            this.labelLevel = new Label();
            this.labelMeter = new Label();
            this.pictureBoxInfo = new PictureBox();
            this.chartView1 = new ChartView();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBoxOffshore.SuspendLayout();
            ((ISupportInitialize)(this.tableView1)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxBackWaterLevel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.MinimumSize = new Size(360, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBoxOffshore);
            this.splitContainer1.Panel1.Controls.Add(this.groupBoxBackWaterLevel);
            this.splitContainer1.Panel1MinSize = 265;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.chartView1);
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new Size(706, 496);
            this.splitContainer1.SplitterDistance = 265;
            this.splitContainer1.TabIndex = 0;
            // 
            // groupBoxOffshore
            // 
            this.groupBoxOffshore.Controls.Add(this.tableView1);
            this.groupBoxOffshore.Controls.Add(this.tableLayoutPanel2);
            this.groupBoxOffshore.Dock = DockStyle.Fill;
            this.groupBoxOffshore.Location = new Point(0, 46);
            this.groupBoxOffshore.Name = "groupBoxOffshore";
            this.groupBoxOffshore.Size = new Size(265, 450);
            this.groupBoxOffshore.TabIndex = 5;
            this.groupBoxOffshore.TabStop = false;
            this.groupBoxOffshore.Text = "Offshore water level";
            // 
            // tableView1
            // 
            this.tableView1.AllowAddNewRow = true;
            this.tableView1.AllowColumnPinning = true;
            this.tableView1.AllowColumnSorting = true;
            this.tableView1.AllowDeleteRow = true;
            this.tableView1.AutoGenerateColumns = true;
            this.tableView1.ColumnAutoWidth = false;
            this.tableView1.Dock = DockStyle.Fill;
            this.tableView1.EditButtons = true;
            this.tableView1.HeaderHeigth = -1;
            this.tableView1.IncludeHeadersOnCopy = false;
            this.tableView1.InvalidCellBackgroundColor = Color.Tomato;
            this.tableView1.IsEndEditOnEnterKey = false;
            this.tableView1.Location = new Point(3, 16);
            this.tableView1.MultipleCellEdit = true;
            this.tableView1.MultiSelect = true;
            this.tableView1.Name = "tableView1";
            this.tableView1.ReadOnly = false;
            this.tableView1.ReadOnlyCellBackColor = Color.FromArgb(244, 244, 244);
            this.tableView1.ReadOnlyCellForeColor = Color.Black;
            this.tableView1.RowHeight = -1;
            this.tableView1.RowSelect = false;
            this.tableView1.RowValidator = null;
            this.tableView1.ShowImportExportToolbar = false;
            this.tableView1.ShowRowNumbers = false;
            this.tableView1.Size = new Size(259, 395);
            this.tableView1.TabIndex = 0;
            this.tableView1.UseCenteredHeaderText = false;
            this.tableView1.ViewInfo = null;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.buttonGenerateTide, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonImport, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Bottom;
            this.tableLayoutPanel2.Location = new Point(3, 411);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel2.Size = new Size(259, 36);
            this.tableLayoutPanel2.TabIndex = 4;
            // 
            // buttonGenerateTide
            // 
            this.buttonGenerateTide.Dock = DockStyle.Fill;
            this.buttonGenerateTide.Location = new Point(3, 3);
            this.buttonGenerateTide.Name = "buttonGenerateTide";
            this.buttonGenerateTide.Size = new Size(123, 30);
            this.buttonGenerateTide.TabIndex = 0;
            this.buttonGenerateTide.Text = "Generate tide...";
            this.buttonGenerateTide.UseVisualStyleBackColor = true;
            this.buttonGenerateTide.Click += new EventHandler(this.ButtonGenerateTideClicked);
            // 
            // buttonImport
            // 
            this.buttonImport.Dock = DockStyle.Fill;
            this.buttonImport.Enabled = false;
            this.buttonImport.Location = new Point(132, 3);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new Size(124, 30);
            this.buttonImport.TabIndex = 1;
            this.buttonImport.Text = "Import...";
            this.buttonImport.UseVisualStyleBackColor = true;
            // 
            // groupBoxBackWaterLevel
            // 
            this.groupBoxBackWaterLevel.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxBackWaterLevel.Dock = DockStyle.Top;
            this.groupBoxBackWaterLevel.Location = new Point(0, 0);
            this.groupBoxBackWaterLevel.Name = "groupBoxBackWaterLevel";
            this.groupBoxBackWaterLevel.Size = new Size(265, 46);
            this.groupBoxBackWaterLevel.TabIndex = 2;
            this.groupBoxBackWaterLevel.TabStop = false;
            this.groupBoxBackWaterLevel.Text = "Back boundary water level";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.comboBoxBackWaterLevel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxConstantBackWaterLevel, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelLevel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelMeter, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.pictureBoxInfo, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel1.Size = new Size(259, 27);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // comboBoxBackWaterLevel
            // 
            this.comboBoxBackWaterLevel.Dock = DockStyle.Fill;
            this.comboBoxBackWaterLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxBackWaterLevel.FormattingEnabled = true;
            this.comboBoxBackWaterLevel.Location = new Point(3, 3);
            this.comboBoxBackWaterLevel.Name = "comboBoxBackWaterLevel";
            this.comboBoxBackWaterLevel.Size = new Size(94, 21);
            this.comboBoxBackWaterLevel.TabIndex = 0;
            // 
            // textBoxConstantBackWaterLevel
            // 
            this.textBoxConstantBackWaterLevel.Dock = DockStyle.Fill;
            this.textBoxConstantBackWaterLevel.Location = new Point(168, 3);
            this.textBoxConstantBackWaterLevel.Name = "textBoxConstantBackWaterLevel";
            this.textBoxConstantBackWaterLevel.Size = new Size(44, 20);
            this.textBoxConstantBackWaterLevel.TabIndex = 1;
            // 
            // labelLevel
            // 
            this.labelLevel.AutoSize = true;
            this.labelLevel.Dock = DockStyle.Fill;
            this.labelLevel.Location = new Point(128, 0);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new Size(34, 27);
            this.labelLevel.TabIndex = 2;
            this.labelLevel.Text = "Level";
            this.labelLevel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelMeter
            // 
            this.labelMeter.AutoSize = true;
            this.labelMeter.Dock = DockStyle.Fill;
            this.labelMeter.ImageAlign = ContentAlignment.MiddleLeft;
            this.labelMeter.Location = new Point(218, 0);
            this.labelMeter.Name = "labelMeter";
            this.labelMeter.Size = new Size(39, 27);
            this.labelMeter.TabIndex = 3;
            this.labelMeter.Text = "[m AD]";
            this.labelMeter.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pictureBoxInfo
            // 
            this.pictureBoxInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pictureBoxInfo.Image = Resources.Information_blue_6227_16x16;
            this.pictureBoxInfo.Location = new Point(103, 3);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new Size(19, 21);
            this.pictureBoxInfo.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBoxInfo.TabIndex = 4;
            this.pictureBoxInfo.TabStop = false;
            // 
            // chartView1
            // 
            this.chartView1.AllowPanning = true;
            this.chartView1.Dock = DockStyle.Fill;
            this.chartView1.Image = null;
            this.chartView1.Location = new Point(0, 0);
            this.chartView1.Name = "chartView1";
            this.chartView1.SelectedPointIndex = -1;
            this.chartView1.Size = new Size(437, 496);
            this.chartView1.TabIndex = 0;
            this.chartView1.Title = "TeeChart";
            this.chartView1.WheelZoom = true;
            // 
            // TideInputView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new Size(365, 250);
            this.Controls.Add(this.splitContainer1);
            this.Name = "TideInputView";
            this.Size = new Size(706, 496);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBoxOffshore.ResumeLayout(false);
            ((ISupportInitialize)(this.tableView1)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxBackWaterLevel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBoxInfo)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
