using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// The ZedGraph curve of a <see cref="ChartSeries"/>: the series draws it (inside the plot area)
    /// and its legend key, and a hidden curve does not count for the auto-scaling.
    /// </summary>
    internal sealed class SeriesCurve : LineItem
    {
        private readonly ChartSeries series;

        internal SeriesCurve(ChartSeries series) : base(string.Empty)
        {
            this.series = series;
        }

        internal ChartSeries Series
        {
            get { return series; }
        }

        public override void Draw(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            if (!IsVisible)
            {
                return;
            }
            var state = g.Save();
            g.SetClip(pane.Chart.Rect, CombineMode.Intersect);
            series.Draw(g, pane, pos, scaleFactor);
            g.Restore(state);
        }

        public override void DrawLegendKey(Graphics g, GraphPane pane, RectangleF rect, float scaleFactor)
        {
            series.DrawLegendKey(g, pane, rect, scaleFactor);
        }

        public override void GetRange(out double xMin, out double xMax, out double yMin, out double yMax,
                                      bool ignoreInitial, bool isBoundedRanges, GraphPane pane)
        {
            if (IsVisible)
            {
                base.GetRange(out xMin, out xMax, out yMin, out yMax, ignoreInitial, isBoundedRanges, pane);
                return;
            }
            // An empty range, as ZedGraph gives for a curve without points.
            xMin = yMin = double.MaxValue;
            xMax = yMax = double.MinValue;
        }

        /// <summary>
        /// Draws the curve as ZedGraph does: its line and its symbols.
        /// </summary>
        internal void DrawLineAndSymbols(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            base.Draw(g, pane, pos, scaleFactor);
        }

        internal void DrawLineLegendKey(Graphics g, GraphPane pane, RectangleF rect, float scaleFactor)
        {
            base.DrawLegendKey(g, pane, rect, scaleFactor);
        }
    }
}
