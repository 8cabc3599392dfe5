using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// A filled outline through the points, such as a band whose upper edge is added forward and
    /// its lower edge backward. A gap (null y) breaks the outline; the pieces between gaps are
    /// joined outside-in (first with last, second with second-to-last, ...), so that a band with a
    /// gap in both edges at the same x is drawn as two separate bands.
    /// </summary>
    public class PolygonChartSeries : ChartSeries
    {
        private bool lineVisible = true;
        private Color lineColor = Color.Black;
        private int lineWidth = 1;
        private int transparency;
        private bool autoClose = true;

        public bool LineVisible
        {
            get { return lineVisible; }
            set { lineVisible = value; Changed(false); }
        }

        /// <summary>
        /// The color of the outline.
        /// </summary>
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Changed(false); }
        }

        /// <summary>
        /// The width of the outline in pixels.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; Changed(false); }
        }

        /// <summary>
        /// The transparency of the fill in percent: 0 is opaque, 100 invisible.
        /// </summary>
        public int Transparency
        {
            get { return transparency; }
            set { transparency = value; Changed(false); }
        }

        /// <summary>
        /// Whether the outline is closed from the last point back to the first.
        /// </summary>
        public bool AutoClose
        {
            get { return autoClose; }
            set { autoClose = value; Changed(false); }
        }

        private Color FillColor
        {
            get
            {
                var opacity = 100 - Math.Max(0, Math.Min(100, transparency));
                return Color.FromArgb(Color.A * opacity / 100, Color);
            }
        }

        internal override void ApplyStyle()
        {
            base.ApplyStyle();
            Curve.Line.IsVisible = false;
            Curve.Symbol.IsVisible = false;
        }

        internal override void Draw(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            var runs = GetPixelRuns(pane, false);
            using (var path = new GraphicsPath(FillMode.Winding))
            {
                for (int first = 0, last = runs.Count - 1; first <= last; first++, last--)
                {
                    var points = first == last ? runs[first] : runs[first].Concat(runs[last]).ToArray();
                    if (autoClose && points.Length > 2)
                    {
                        path.AddPolygon(points);
                    }
                    else if (points.Length > 1)
                    {
                        path.AddLines(points);
                    }
                    path.StartFigure();
                }
                using (var brush = new SolidBrush(FillColor))
                using (var pen = new Pen(lineColor, lineWidth))
                {
                    g.FillPath(brush, path);
                    if (lineVisible)
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }
        }

        internal override void DrawLegendKey(Graphics g, GraphPane pane, RectangleF rect, float scaleFactor)
        {
            using (var brush = new SolidBrush(FillColor))
            using (var pen = new Pen(lineColor))
            {
                DrawAreaLegendKey(g, rect, brush, lineVisible ? pen : null);
            }
        }
    }
}
