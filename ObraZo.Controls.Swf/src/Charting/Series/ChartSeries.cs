using System;
using System.Collections.Generic;
using System.Drawing;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// The common part of the chart series: the points, the legend entry and the visibility, over a
    /// ZedGraph curve.
    /// </summary>
    public abstract class ChartSeries : IChartSeries
    {
        private string title = string.Empty;
        private Color color = Color.Black;
        private bool visible = true;
        private bool showInLegend = true;

        internal ChartSeries()
        {
            Curve = new SeriesCurve(this);
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value ?? string.Empty;
                Changed(false);
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                Changed(false);
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                Changed(true);
            }
        }

        public bool ShowInLegend
        {
            get { return showInLegend; }
            set
            {
                showInLegend = value;
                Changed(false);
            }
        }

        public object Tag { get; set; }

        internal SeriesCurve Curve { get; }

        internal Chart Owner { get; set; }

        /// <summary>
        /// Whether points were added at times, which makes the bottom axis a time axis.
        /// </summary>
        internal bool HasTimes { get; private set; }

        public void Add(double x, double? y)
        {
            Curve.AddPoint(x, y ?? PointPair.Missing);
            Changed(true);
        }

        public void Add(DateTime x, double y)
        {
            HasTimes = true;
            Curve.AddPoint(x.ToOADate(), y);
            Changed(true);
        }

        public void Clear()
        {
            Curve.Clear();
            Changed(true);
        }

        public double XScreenToValue(int x)
        {
            if (Owner == null)
            {
                return double.NaN;
            }
            Owner.EnsureScale();
            double xValue, yValue;
            Owner.Pane.ReverseTransform(new PointF(x, 0), out xValue, out yValue);
            return xValue;
        }

        /// <summary>
        /// Puts the properties of the series on its curve, before the chart is scaled and drawn.
        /// </summary>
        internal virtual void ApplyStyle()
        {
            Curve.Label.Text = title;
            Curve.Label.IsVisible = showInLegend;
            Curve.IsVisible = visible;
        }

        internal virtual void Draw(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            Curve.DrawLineAndSymbols(g, pane, pos, scaleFactor);
        }

        internal virtual void DrawLegendKey(Graphics g, GraphPane pane, RectangleF rect, float scaleFactor)
        {
            Curve.DrawLineLegendKey(g, pane, rect, scaleFactor);
        }

        /// <summary>
        /// Redraws the chart of the series; rescale when the points or the visibility changed.
        /// </summary>
        internal void Changed(bool rescale)
        {
            Owner?.Changed(rescale);
        }

        /// <summary>
        /// The points in pixels, split into runs at the gaps; with steps, each value is held
        /// until the x of the next point.
        /// </summary>
        internal List<PointF[]> GetPixelRuns(GraphPane pane, bool steps)
        {
            var runs = new List<PointF[]>();
            var run = new List<PointF>();
            var xScale = pane.XAxis.Scale;
            var yScale = Curve.GetYAxis(pane).Scale;
            for (var i = 0; i < Curve.NPts; i++)
            {
                var point = Curve[i];
                if (point.IsInvalid)
                {
                    AddRun(runs, run);
                    continue;
                }
                var pixel = new PointF(ToPixel(xScale.Transform(point.X)), ToPixel(yScale.Transform(point.Y)));
                if (steps && run.Count > 0)
                {
                    run.Add(new PointF(pixel.X, run[run.Count - 1].Y));
                }
                run.Add(pixel);
            }
            AddRun(runs, run);
            return runs;
        }

        internal static SymbolType ToSymbolType(PointerStyles style)
        {
            switch (style)
            {
                case PointerStyles.Circle:
                    return SymbolType.Circle;
                case PointerStyles.Rectangle:
                    return SymbolType.Square;
                case PointerStyles.Polygon:
                    return SymbolType.Diamond;
                default:
                    return SymbolType.None;
            }
        }

        /// <summary>
        /// Fills the legend key box, for the series that fill an area.
        /// </summary>
        internal static void DrawAreaLegendKey(Graphics g, RectangleF rect, Brush fill, Pen outline)
        {
            var box = RectangleF.Inflate(rect, -1, -rect.Height / 6);
            g.FillRectangle(fill, box);
            if (outline != null)
            {
                g.DrawRectangle(outline, box.X, box.Y, box.Width, box.Height);
            }
        }

        private static void AddRun(List<PointF[]> runs, List<PointF> run)
        {
            if (run.Count > 0)
            {
                runs.Add(run.ToArray());
                run.Clear();
            }
        }

        private static float ToPixel(float value)
        {
            // Far-off points (when zoomed in) are kept within what GDI+ can draw.
            return Math.Max(-1e5f, Math.Min(1e5f, value));
        }
    }
}
