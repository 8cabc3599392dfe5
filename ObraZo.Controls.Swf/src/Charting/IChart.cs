using System.Collections.Generic;
using System.Drawing;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The chart of a <see cref="ChartView"/>: its title, axes and series.
    /// </summary>
    public interface IChart
    {
        string Title { get; set; }

        /// <summary>
        /// Whether the user may change the type of a series. The chart offers no such change, so
        /// the value is only kept.
        /// </summary>
        bool AllowSeriesTypeChange { get; set; }

        IChartAxis BottomAxis { get; }

        IChartAxis LeftAxis { get; }

        IChartAxis RightAxis { get; }

        /// <summary>
        /// The plot area (inside the axes) in client pixels of the chart view.
        /// </summary>
        Rectangle ChartBounds { get; }

        /// <summary>
        /// The series in drawing order: the first is drawn first (undermost) and listed first in
        /// the legend. A series can be in one chart once.
        /// </summary>
        IList<IChartSeries> Series { get; }
    }
}
