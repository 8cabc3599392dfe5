using System;
using System.Drawing;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// A series of points drawn in a chart.
    /// </summary>
    public interface IChartSeries
    {
        /// <summary>
        /// The text of the series in the legend.
        /// </summary>
        string Title { get; set; }

        Color Color { get; set; }

        /// <summary>
        /// Whether the series is drawn; hidden series stay in the legend (greyed), where a click
        /// shows them again, and do not count for the auto-scaling of the axes.
        /// </summary>
        bool Visible { get; set; }

        bool ShowInLegend { get; set; }

        object Tag { get; set; }

        /// <summary>
        /// Adds a point; a null y leaves a gap in the series.
        /// </summary>
        void Add(double x, double? y);

        /// <summary>
        /// Adds a point at a time; the bottom axis of the chart becomes a time axis.
        /// </summary>
        void Add(DateTime x, double y);

        void Clear();

        /// <summary>
        /// The x value (an OLE Automation date on a time axis) at a horizontal position in client
        /// pixels of the chart view; NaN when the series is in no chart.
        /// </summary>
        double XScreenToValue(int x);
    }
}
