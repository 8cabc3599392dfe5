/*
 * Shows the spectral wave conditions of a 1D XBeach model as an editable table, with a chart of
 * the energy spectrum for the selected rows. Setting Data unhooks the old wave input, rebinds the
 * table, redraws the chart and hooks the new wave input. Table selection changes and wave-input
 * property changes both lead to RefreshChart, which samples each selected condition through
 * WavesInputViewHelper. Chart series are cached by a condition's position in SpectrumList and
 * reused between refreshes.
 */
using System;
using System.Windows.Forms;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using ObraZo.Controls;
	using ObraZo.Controls.Swf.Charting;
	using ObraZo.Controls.Swf.Charting.Series;
	using ObraZo.Controls.Swf.Table;
	using ObraZo.Functions.Generic;
	using ObraZo.Utils;
	using ObraZo.Utils.Collections.Generic;
	using ObraZo.Utils.Data;
	using DalreNix.Plugins.XBeach.Common.Models;
	using DalreNix.Plugins.XBeach.Common.Models.WaveInput;
	using Properties;

	public partial class WavesInputView : UserControl, ICompositeView
	{
		/// <summary>
		/// Keyed by a condition's index in WaveInput.SpectrumList. RefreshChart clears the points
		/// of every entry but keeps the entries, so a series is reused the next time the same index
		/// is drawn.
		/// </summary>
		private readonly Dictionary<int, LineChartSeries> spectrumLineSeries = new Dictionary<int, LineChartSeries>();
		protected XBeach1DModelBase model;

		/// <summary>
		/// Wraps the spectrum list of a newly created XBeachWaveInputList, so ReadOnlyCellFilter
		/// has a list to index before any model is set; SetTableData replaces it with a list over
		/// the model's spectra.
		/// </summary>
		private BindingList<XBeachWaveInputSpectral> waveInputBindingList = new BindingList<XBeachWaveInputSpectral>(new XBeachWaveInputList().SpectrumList)
			{
				AllowNew = true,
				RaiseListChangedEvents = true
			};

		/// <summary>
		/// SetTableData clears this while tableView1.Data is being swapped, so InputValidator
		/// accepts every value during the rebinding. It is set again once the new list is bound.
		/// </summary>
		private bool validateTableInput = true;
		private readonly IEventedList<IView> childViews = new EventedList<IView>();

		/// <summary>
		/// InitializeComponent must run first because it creates the controls that
		/// InitializeChartView and InitializeTableView configure. The chart is registered as the
		/// only child view.
		/// </summary>
		public WavesInputView()
		{
			InitializeComponent();
			InitializeChartView();
			InitializeTableView();
			childViews.Add(chartView1);

			Image = Resources.Waves_small;
		}

		public object Data
		{
			get
			{
				return model;
			}
			// The order matters: UnRegisterEvents must run while model still points to the old
			// model, and RegisterEvents after the table and chart reflect the new one. A value
			// that is not an XBeach1DModelBase leaves model null, which gives a read-only empty
			// table and an empty chart.
			set
			{
				UnRegisterEvents();

				model = value as XBeach1DModelBase;

				FillTable();
				RefreshChart();
				UpdateCheckBox();

				RegisterEvents();
			}
		}

		/// <summary>
		/// Called on each Data assignment, after the table and chart have been refreshed; the base
		/// version does nothing.
		/// </summary>
		protected virtual void UpdateCheckBox()
		{
		}

		private XBeachWaveInputList WaveInput
		{
			get
			{
				// Null both when there is no model and when the model's WaveInput is not an
				// XBeachWaveInputList.
				return model != null ? model.WaveInput as XBeachWaveInputList : null;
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

		private void InitializeTableView()
		{
			// Turned off before the columns are added, so the table shows only the columns from
			// InitializeTableColumns.
			tableView1.AutoGenerateColumns = false;

			InitializeTableColumns();

			tableView1.IsEndEditOnEnterKey = true;
			tableView1.AllowColumnFiltering = false;
			tableView1.InputValidator += InputValidator;
			// Giving read-only cells a text color equal to their background makes their values
			// invisible.
			tableView1.ReadOnlyCellForeColor = tableView1.ReadOnlyCellBackColor;
			tableView1.SelectionChanged += TableSelectionChanged;
			tableView1.ReadOnlyCellFilter = ReadOnlyCellFilter;
		}

		protected TableView TableView
		{
			get
			{
				return tableView1;
			}
		}

		protected CheckBox CheckBoxSpecifyWaveDirection
		{
			get
			{
				return checkBoxDirection;
			}
		}

		protected virtual void InitializeTableColumns()
		{
			// Each first argument is a property name of XBeachWaveInputSpectral. Rows are kept
			// sorted by ascending time.
			tableView1.AddColumn("Time", "Time [s]").SortOrder = SortOrder.Ascending;
			tableView1.AddColumn("Mode", "Spectrum type");
			tableView1.AddColumn("Gamma", "Gamma");
			tableView1.AddColumn("SignificantWaveHeight", "Hs [m]");
			tableView1.AddColumn("WavePeriod", "Tp [s]");
			tableView1.AddColumn("DirectionalSpreading", "S [-]");
			tableView1.AddColumn("Gamma2", "Gamma (2)");
			tableView1.AddColumn("SignificantWaveHeight2", "Hs (2) [m]");
			tableView1.AddColumn("WavePeriod2", "Tp (2) [s]");
			tableView1.AddColumn("DirectionalSpreading2", "S (2) [-]");
		}

		/// <summary>
		/// Makes the second-spectrum columns read-only unless the row's mode is BiModal. For
		/// example, in a UniModal row Gamma stays editable and Gamma2 is locked. The row index is
		/// first mapped to a data-source index, because sorting can put rows in a different order
		/// from the list.
		/// </summary>
		private bool ReadOnlyCellFilter(TableViewCell cell)
		{
			if (WaveInput == null || WaveInput.SpectrumList.Count == 0)
			{
				return false;
			}

			var rowIndex = tableView1.GetDataSourceIndexByRowIndex(cell.RowIndex);
			if (rowIndex < 0)
			{
				return false;
			}

			var selectedWaveConditions = waveInputBindingList[rowIndex];

			if (selectedWaveConditions == null || selectedWaveConditions.Mode == XBeachSpectrumMode.BiModal)
			{
				return false;
			}

			return (cell.Column.Name == "WavePeriod2" || cell.Column.Name == "SignificantWaveHeight2" ||
					cell.Column.Name == "SpectrumShape2" || cell.Column.Name == "Direction2" ||
					cell.Column.Name == "DirectionalSpreading2" || cell.Column.Name == "Gamma2");
		}

		private void TableSelectionChanged(object sender, TableSelectionChangedEventArgs e)
		{
			RefreshChart();
		}

		/// <summary>
		/// Returns an error message and a validity flag. The Mode column is not checked. The first
		/// rule that matches decides the result: for example, "45" in the Hs column parses to 45,
		/// passes the negative checks and fails the limit of 40.
		/// </summary>
		private Tuple<string, bool> InputValidator(TableViewCell tableViewCell, object value)
		{
			if (!validateTableInput)
			{
				return new Tuple<string, bool>("", true);
			}

			if (tableViewCell.Column.Name != "Mode")
			{
				double valueToCheck;
				if (value is string)
				{
					var asStringValue = value as string;
					if (!double.TryParse(asStringValue, out valueToCheck))
					{
						return new Tuple<string, bool>("Value must represent a number", false);
					}
				}
				else if (value is double)
				{
					valueToCheck = (double) value;
				}
				else
				{
					// Any type other than string or double, such as an int, is rejected.
					return new Tuple<string, bool>(string.Format("Unsupported model type ({0})", value.GetType()), false);
				}

				if (double.IsNaN(valueToCheck))
				{
					return new Tuple<string, bool>("NaN is not allowed", false);
				}

				if (valueToCheck < 0)
				{
					if (tableViewCell.Column.Name == "SignificantWaveHeight" || 
						tableViewCell.Column.Name == "SignificantWaveHeight2" ||
						tableViewCell.Column.Name == "PeakPeriod" ||
						tableViewCell.Column.Name == "PeakPeriod2" ||
						tableViewCell.Column.Name == "Direction" ||
						tableViewCell.Column.Name == "Direction2" ||
						tableViewCell.Column.Name == "DirectionalSpreading" ||
						tableViewCell.Column.Name == "DirectionalSpreading2")
					{
						return new Tuple<string, bool>("Value cannot be smaller than 0", false);
					}
				}

				if (valueToCheck <= 0)
				{
					if (tableViewCell.Column.Name == "WavePeriod" || 
						tableViewCell.Column.Name == "WavePeriod2")
					{
						return new Tuple<string, bool>("Wave period should be higher than 0", false);
					}
				}

				if (valueToCheck <= 0)
				{
					if (tableViewCell.Column.Name == "Gamma" ||
						tableViewCell.Column.Name == "Gamma2")
					{
						return new Tuple<string, bool>("Gamma should be higher than 0", false);
					}
				}
            

				if (valueToCheck > 40)
				{
					if (tableViewCell.Column.Name == "SignificantWaveHeight" ||
						tableViewCell.Column.Name == "SignificantWaveHeight2")
					{
						return new Tuple<string, bool>(string.Format("This value seems unrealistically high"), false);
					}
				}

				if (valueToCheck > 70)
				{
					if (tableViewCell.Column.Name == "WavePeriod" || 
						tableViewCell.Column.Name == "WavePeriod2")
					{
						return new Tuple<string, bool>(string.Format("This value seems unrealistically high"), false);
					}
				}

				if (valueToCheck > 360)
				{
					if (tableViewCell.Column.Name == "Direction" || 
						tableViewCell.Column.Name == "Direction2")
					{
						return new Tuple<string, bool>(string.Format("Please specify a direction between 0 and 360 degrees"), false);
					}
				}
			}

			return new Tuple<string, bool>("", true);
		}

		private void InitializeChartView()
		{
			chartView1.Title = "";
			chartView1.Chart.BottomAxis.Title = "Frequency [Hz]";
			chartView1.Chart.LeftAxis.Title = "PSD [m2/Hz]";
			chartView1.Chart.AllowSeriesTypeChange = false;
		}

		/// <summary>
		/// Always builds a new series and overwrites any cached entry for this id. The title is
		/// 1-based, so id 0 is shown as "Wave condition (1)".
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
		/// Hooks the current WaveInput; UnRegisterEvents must be called on the same instance before
		/// the model changes.
		/// </summary>
		private void RegisterEvents()
		{
			if (WaveInput != null)
			{
				WaveInput.PropertyChanged += WaveInputPropertyChanged;
			}
		}

		private void UnRegisterEvents()
		{
			if (WaveInput != null)
			{
				WaveInput.PropertyChanged -= WaveInputPropertyChanged;
			}
		}

		/// <summary>
		/// With no wave input, the table is emptied and made read-only; otherwise it is bound to
		/// the spectrum list and editable.
		/// </summary>
		private void FillTable()
		{
			if (WaveInput == null)
			{
				tableView1.ReadOnly = true;
				SetTableData(null);
				return;
			}

			tableView1.ReadOnly = false;
			SetTableData(WaveInput.SpectrumList);
			tableView1.ScheduleRefresh();
		}

		private void SetTableData(IEnumerable<XBeachWaveInputSpectral> tableDataToAdd)
		{
			validateTableInput = false;

			// Clearing the old binding first means no stale list stays attached when there is
			// nothing new to bind.
			tableView1.Data = null;

			if (tableDataToAdd == null)
			{
				return;
			}

			waveInputBindingList = new BindingList<XBeachWaveInputSpectral>(WaveInput.SpectrumList)
				{
					AllowNew = true,
					RaiseListChangedEvents = true
				};
			tableView1.Data = waveInputBindingList;
			validateTableInput = true;
		}

		/// <summary>
		/// Redraws from scratch: it removes every series from the chart and empties the cached
		/// ones. Then, for each selected non-null condition, it samples the spectrum, finds or
		/// creates the series for that condition's index, and adds it to the chart once.
		/// </summary>
		private void RefreshChart()
		{
			chartView1.Chart.Series.Clear();

			foreach (LineChartSeries series in spectrumLineSeries.Values)
			{
				series.Clear();
			}

			if (WaveInput == null)
			{
				return;
			}

			var selectedConditions = GetSelectedConditions().ToArray();

			if (!selectedConditions.Any())
			{
				return;
			}

			foreach (var condition in selectedConditions)
			{
				if (condition == null)
				{
					continue;
				}

				var discretization = WavesInputViewHelper.CreateDiscretizationFromConditions(condition);
				var id = WaveInput.SpectrumList.IndexOf(condition);
				LineChartSeries spectrumSeries = spectrumLineSeries.ContainsKey(id) ? spectrumLineSeries[id] : GetSpectrumLineSeries(id);
				foreach (var point in discretization)
				{
					spectrumSeries.Add(point.Item1, point.Item2);
				}

				if (!chartView1.Chart.Series.Contains(spectrumSeries))
				{
					chartView1.Chart.Series.Add(spectrumSeries);
				}
			}
		}

		/// <summary>
		/// Selected row indices above -1 are used directly as positions in SpectrumList. When there
		/// are none, it falls back to the focused row, which may be null; RefreshChart skips nulls.
		/// </summary>
		private IEnumerable<XBeachWaveInputSpectral> GetSelectedConditions()
		{
			XBeachWaveInputSpectral[] selectedConditions = tableView1.SelectedRowsIndices.Where(i => i > -1)
				.Select(i => WaveInput.SpectrumList[i]).ToArray();

			if (selectedConditions.Any())
			{
				return selectedConditions;
			}

			return new[] {tableView1.CurrentFocusedRowObject as XBeachWaveInputSpectral};
		}

		private void WaveInputPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RefreshChart();
		}
	}

	internal static class WavesInputViewHelper
	{
		/// <summary>
		/// The peak frequency is 1/Tp; for a bimodal spectrum the shorter of the two periods is
		/// used, which gives the higher peak. For example, with Tp 8 s and Tp2 12 s, fPeak is 0.125
		/// Hz, so the sampled range is 0–0.5 Hz. Mode.EvaluateCondition returns densities that are
		/// paired with the frequencies by index.
		/// </summary>
		public static IEnumerable<System.Tuple<double, double>> CreateDiscretizationFromConditions(XBeachWaveInputSpectral condition)
		{
			double fPeak = 1/(condition.Mode == XBeachSpectrumMode.UniModal 
								? condition.WavePeriod 
								: Math.Min(condition.WavePeriod, condition.WavePeriod2));

			var frequencies = GetFrequencyDistribution(fPeak).ToArray();
			var energydensity = condition.Mode.EvaluateCondition(frequencies, condition);

			return frequencies.Select((t, i) => new System.Tuple<double, double>(t, energydensity[i]));
		}

		/// <summary>
		/// Samples from 0 to 4·fPeak in steps of fPeak/1000, which gives about 4000 points for any
		/// period. For example, fPeak 0.1 Hz gives a step of 0.0001 Hz. Because the step is added
		/// repeatedly, rounding can leave the last point just below 4·fPeak.
		/// </summary>
		private static IEnumerable<double> GetFrequencyDistribution(double fPeak)
		{
			var variables = new List<double>();
			for (double value = 0.0; value <= 4.0*fPeak; value += fPeak/1000)
			{
				variables.Add(value);
			}

			return variables.ToList();
		}
	}
}
