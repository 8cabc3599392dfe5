/*
 * Wraps a ZedGraph GraphPane behind IChart. The constructor styles the pane once, and the axes and
 * series collection report back through Changed. Changed marks a rescale as due and asks the view
 * to invalidate. The rescale itself happens later, in Prepare, with the drawing Graphics, or in
 * EnsureScale when the bounds are read before a draw. Prepare also chooses a date or linear x axis
 * from the series, shows the right axis only when a series uses it, and sets the bottom axis's
 * second title line from the view's date format provider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Controls.Swf.Charting.Series;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The chart of a <see cref="ChartView"/> over a ZedGraph pane. The pane is rescaled before it is
    /// drawn (or its scale is read) when series or their points changed.
    /// </summary>
    internal sealed class Chart : IChart
    {
        private readonly ChartView view;
        private readonly ChartAxis bottomAxis;
        private readonly FontSpec hiddenLabelFont;
        /// <summary>
        /// Starts true, so the first draw or read of the bounds rescales.
        /// </summary>
        private bool scaleChanged = true;

        internal Chart(ChartView view, GraphPane pane)
        {
            this.view = view;
            Pane = pane;
            // Font sizes stay fixed instead of growing and shrinking with the pane.
            Pane.IsFontsScaled = false;
            Pane.Border.IsVisible = false;
            Pane.Fill = new Fill(Color.White);
            Pane.Chart.Fill = new Fill(Color.White);
            Pane.Title.FontSpec.Size = 11;
            Pane.Legend.Position = LegendPos.Right;
            Pane.Legend.IsReverse = true;
            Pane.Legend.FontSpec.Size = 8;
            Pane.Legend.Border.IsVisible = false;
            // A gray copy of the legend font, used for the labels of hidden series.
            hiddenLabelFont = new FontSpec(Pane.Legend.FontSpec) { FontColor = Color.Gray };
            foreach (var axis in new Axis[] { Pane.XAxis, Pane.YAxis, Pane.Y2Axis })
            {
                axis.Title.FontSpec.Size = 9;
                axis.Scale.FontSpec.Size = 8;
                // With MagAuto off and Mag 0, tick labels never get a power-of-ten factor.
                axis.Scale.MagAuto = false;
                axis.Scale.Mag = 0;
                axis.MajorTic.IsOpposite = false;
                axis.MinorTic.IsOpposite = false;
                axis.MajorGrid.Color = Color.LightGray;
            }
            // No grace, so the x axis ends at the first and last x of the data.
            Pane.XAxis.Scale.MinGrace = 0;
            Pane.XAxis.Scale.MaxGrace = 0;
            Pane.XAxis.MajorGrid.IsVisible = true;
            Pane.YAxis.MajorGrid.IsVisible = true;
            // ZedGraph calls this for each x label; a null return keeps its default label.
            Pane.XAxis.ScaleFormatEvent += FormatBottomAxisLabel;

            bottomAxis = new ChartAxis(this, Pane.XAxis);
            LeftAxis = new ChartAxis(this, Pane.YAxis);
            RightAxis = new ChartAxis(this, Pane.Y2Axis);
            Series = new SeriesCollection(this);
            // The empty title hides the title.
            Title = string.Empty;
        }

        public string Title
        {
            get { return Pane.Title.Text; }
            set
            {
                Pane.Title.Text = value ?? string.Empty;
                // A null or empty title is hidden.
                Pane.Title.IsVisible = !string.IsNullOrEmpty(value);
                // A title change redraws but does not rescale.
                Changed(false);
            }
        }

        public bool AllowSeriesTypeChange { get; set; }

        public IChartAxis BottomAxis
        {
            get { return bottomAxis; }
        }

        public IChartAxis LeftAxis { get; }

        public IChartAxis RightAxis { get; }

        public Rectangle ChartBounds
        {
            get
            {
                // The plot area is valid only after a rescale.
                EnsureScale();
                return Rectangle.Round(Pane.Chart.Rect);
            }
        }

        public IList<IChartSeries> Series { get; }

        internal GraphPane Pane { get; }

        internal bool IsTimeAxis
        {
            get { return Pane.XAxis.Type == AxisType.Date; }
        }

        /// <summary>
        /// Redraws the chart, after rescaling it when the data or the visibility of series changed.
        /// </summary>
        internal void Changed(bool rescale)
        {
            // The OR keeps a pending rescale when a later call passes false.
            scaleChanged |= rescale;
            view.InvalidateChart();
        }

        /// <summary>
        /// Rescales the pane now if it is due, so that its scale and plot area can be read.
        /// </summary>
        internal void EnsureScale()
        {
            if (!scaleChanged)
            {
                return;
            }
            // AxisChange needs a Graphics, and a 1x1 bitmap supplies one when no paint is under
            // way.
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            {
                Prepare(g);
            }
        }

        /// <summary>
        /// Brings the pane up to date with the series and the view before it is drawn.
        /// </summary>
        internal void Prepare(Graphics g)
        {
            var series = Series.Cast<ChartSeries>().ToList();
            foreach (var item in series)
            {
                item.ApplyStyle();
                // A null font keeps the legend default; gray marks hidden series.
                item.Curve.Label.FontSpec = item.Visible ? null : hiddenLabelFont;
            }

            // One series with times turns the whole x axis into dates. A type change forces a
            // rescale because the scale values change meaning.
            var axisType = series.Any(s => s.HasTimes) ? AxisType.Date : AxisType.Linear;
            if (Pane.XAxis.Type != axisType)
            {
                Pane.XAxis.Type = axisType;
                scaleChanged = true;
            }
            // The right axis is shown only when at least one series is plotted against it.
            Pane.Y2Axis.IsVisible = series.Any(s => s.Curve.IsY2Axis);

            if (scaleChanged)
            {
                // The flag is cleared before the rescale is done.
                scaleChanged = false;
                Pane.AxisChange(g);
            }
            // Set after any rescale, so the range label reflects the new scale.
            bottomAxis.SetSecondTitleLine(GetRangeLabel());
        }

        private string GetRangeLabel()
        {
            var provider = view.DateTimeLabelFormatProvider;
            DateTime min, max;
            // There is no label without a provider, with the range label turned off, or without a
            // valid date range.
            if (provider == null || !provider.ShowRangeLabel || !TryGetTimeRange(out min, out max))
            {
                return null;
            }
            var label = provider.GetRangeLabel(min, max);
            var units = provider.ShowUnits ? provider.GetUnits(max - min) : null;
            // A label "L" with units "U" gives "L (U)"; without units the label stands alone.
            return string.IsNullOrEmpty(units) ? label : label + " (" + units + ")";
        }

        private string FormatBottomAxisLabel(GraphPane pane, Axis axis, double value, int index)
        {
            var provider = view.DateTimeLabelFormatProvider;
            DateTime min, max;
            // Null falls back to ZedGraph's own label on a linear axis or for values outside the
            // date range.
            if (provider == null || !TryGetTimeRange(out min, out max) || !IsDate(value))
            {
                return null;
            }
            // The provider gets the visible span, so it can choose a format that fits it.
            return provider.GetLabel(DateTime.FromOADate(value), max - min);
        }

        private bool TryGetTimeRange(out DateTime min, out DateTime max)
        {
            var scale = Pane.XAxis.Scale;
            // Both ends must be valid dates on a date axis; otherwise min and max are
            // DateTime.MinValue and false is returned.
            var isValid = IsTimeAxis && IsDate(scale.Min) && IsDate(scale.Max);
            min = isValid ? DateTime.FromOADate(scale.Min) : DateTime.MinValue;
            max = isValid ? DateTime.FromOADate(scale.Max) : DateTime.MinValue;
            return isValid;
        }

        /// <summary>
        /// DateTime.FromOADate throws for values outside this range, so each value is checked
        /// before conversion.
        /// </summary>
        private static bool IsDate(double value)
        {
            // The range of OLE Automation dates (years 100 to 9999).
            return value > -657435.0 && value < 2958466.0;
        }
    }
}
