using ZedGraph;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// An axis of a <see cref="Chart"/> over a ZedGraph axis.
    /// </summary>
    internal sealed class ChartAxis : IChartAxis
    {
        private readonly Chart chart;
        private string title = string.Empty;

        internal ChartAxis(Chart chart, Axis axis)
        {
            this.chart = chart;
            Axis = axis;
            Axis.Title.Text = title;
        }

        internal Axis Axis { get; }

        public string Title
        {
            get { return title; }
            set
            {
                title = value ?? string.Empty;
                SetSecondTitleLine(null);
                chart.Changed(false);
            }
        }

        public double Minimum
        {
            get
            {
                chart.EnsureScale();
                return Axis.Scale.Min;
            }
        }

        public double Maximum
        {
            get
            {
                chart.EnsureScale();
                return Axis.Scale.Max;
            }
        }

        /// <summary>
        /// Shows a line of text under the title (null for none).
        /// </summary>
        internal void SetSecondTitleLine(string line)
        {
            Axis.Title.Text = string.IsNullOrEmpty(line) ? title : title + "\n" + line;
        }
    }
}
