/*
 * Builds a dialog body with six numeric inputs for a harmonic tide, and a chart that previews the
 * levels they give. Every input change, and every new date format provider, redraws the whole
 * preview through UpdatePreview. UpdatePreview pairs Times with Levels. Times and Levels read the
 * inputs each time they are enumerated, so a caller that reads them after OK gets the values then
 * in the boxes. Both buttons carry a DialogResult, so in a modal form a click closes it with OK or
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    /// <summary>
    /// Generates a harmonic tide: the level mean + amplitude * cos(2 pi (t - high water) / period)
    /// at the times 0, step, 2 step, ... up to the duration (in seconds from the model start),
    /// shown in a preview chart. Its Generate button closes the dialog that holds it with OK.
    /// </summary>
    public class TideGenerationControl : UserControl
    {
        /// <summary>
        /// The arguments are minimum, maximum, decimal places and start value; the mean level runs
        /// from -100 to 100 m with two decimals.
        /// </summary>
        private readonly NumericUpDown meanLevel = NewInput(-100, 100, 2, 0);
        private readonly NumericUpDown amplitude = NewInput(0, 100, 2, 1);
        /// <summary>
        /// The minimum of 1 keeps the division by the period in Levels away from zero.
        /// </summary>
        private readonly NumericUpDown period = NewInput(1, 10000000, 0, 44712);
        private readonly NumericUpDown highWater = NewInput(0, 10000000, 0, 0);
        private readonly NumericUpDown duration = NewInput(1, 10000000, 0, 7200);
        /// <summary>
        /// The minimum of 1 keeps the division by the step in Times away from zero.
        /// </summary>
        private readonly NumericUpDown step = NewInput(1, 10000000, 0, 300);
        private readonly Button generateButton = new Button { Text = "Generate", DialogResult = DialogResult.OK };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private readonly ChartView chartView = new ChartView { Dock = DockStyle.Fill };
        private readonly LineChartSeries previewSeries = new LineChartSeries { Color = Color.CornflowerBlue, Width = 2 };

        public TideGenerationControl()
        {
            // Labels go in column 0 and inputs in column 1, one row per input.
            var inputs = new TableLayoutPanel { Dock = DockStyle.Left, Width = 230, ColumnCount = 2 };
            AddInput(inputs, "Mean level [m]", meanLevel);
            AddInput(inputs, "Amplitude [m]", amplitude);
            AddInput(inputs, "Period [s]", period);
            AddInput(inputs, "High water at [s]", highWater);
            AddInput(inputs, "Duration [s]", duration);
            AddInput(inputs, "Time step [s]", step);
            // This trailing percent row takes the leftover height, so the auto-sized input rows
            // stay packed at the top.
            inputs.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            inputs.RowCount++;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(generateButton);

            chartView.Chart.BottomAxis.Title = "Time";
            chartView.Chart.LeftAxis.Title = "Elevation [m]";
            chartView.Chart.Series.Add(previewSeries);

            // The Fill control is added first because WinForms docks controls from the last added
            // backwards, so the buttons and inputs claim their edges before the chart fills the
            // rest.
            Controls.Add(chartView);
            Controls.Add(inputs);
            Controls.Add(buttons);
            // The inputs are hooked up only after their start values are set, so no ValueChanged
            // has fired yet and the first preview is drawn here.
            UpdatePreview(this, EventArgs.Empty);
        }

        /// <summary>
        /// Exposed so that the form holding this control can use it as its cancel button.
        /// </summary>
        public IButtonControl CancelButton
        {
            get { return cancelButton; }
        }

        public TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider
        {
            get { return chartView.DateTimeLabelFormatProvider; }
            set
            {
                chartView.DateTimeLabelFormatProvider = value;
                // The time axis labels depend on the provider, so the preview is redrawn.
                UpdatePreview(this, EventArgs.Empty);
            }
        }

        public IEnumerable<double> Times
        {
            get
            {
                // The decimal quotient is floored. For example, 7200 / 300 gives 24, so there are
                // 25 times from 0 to 7200; 1000 / 300 gives 3, so the times are 0, 300, 600 and
                // 900, and the last time can fall short of the duration.
                var count = (int)Math.Floor((double)(duration.Value / step.Value));
                // Each time is i * step rather than a running sum, so no rounding error builds up
                // along the series.
                return Enumerable.Range(0, count + 1).Select(i => i * (double)step.Value);
            }
        }

        public IEnumerable<double> Levels
        {
            get
            {
                // At t equal to the high water time the cosine is 1, so the level is mean +
                // amplitude; half a period later it is mean - amplitude. With the defaults (mean
                // 0, amplitude 1, high water 0) the first level is 1.
                return Times.Select(t => (double)meanLevel.Value +
                                         (double)amplitude.Value * Math.Cos(2 * Math.PI * (t - (double)highWater.Value) / (double)period.Value));
            }
        }

        private static NumericUpDown NewInput(decimal minimum, decimal maximum, int decimals, decimal value)
        {
            return new NumericUpDown { Minimum = minimum, Maximum = maximum, DecimalPlaces = decimals, Value = value, Dock = DockStyle.Fill };
        }

        private void AddInput(TableLayoutPanel panel, string caption, NumericUpDown input)
        {
            // The label and the input go into the row at RowCount, which is then increased, so the
            // order of AddInput calls is the row order.
            panel.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, panel.RowCount);
            panel.Controls.Add(input, 1, panel.RowCount);
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowCount++;
            // Subscribed after the value is set in NewInput, so building the control does not
            // trigger a redraw per input.
            input.ValueChanged += UpdatePreview;
        }

        private void UpdatePreview(object sender, EventArgs e)
        {
            // The times in seconds are added to a fixed base date so that the series gets DateTime
            // x values.
            var start = new DateTime(1970, 1, 1);
            // The series is rebuilt from scratch on every change.
            previewSeries.Clear();
            // Times and Levels each enumerate the same inputs, so Zip pairs each time with its own
            // level and the counts match.
            foreach (var point in Times.Zip(Levels, (t, z) => new { t, z }))
            {
                previewSeries.Add(start.AddSeconds(point.t), point.z);
            }
            chartView.Refresh();
        }
    }
}
