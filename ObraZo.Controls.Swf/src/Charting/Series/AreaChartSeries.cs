using System.Drawing;
using System.Drawing.Drawing2D;
using ObraZo.Functions.Generic;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// A line through the points with the area below it, down to the bottom of the plot, filled
    /// in the series color. Gaps in the points are gaps in the area.
    /// </summary>
    public class AreaChartSeries : LineChartSeries
    {
        private bool useHatch;
        private Color lineColor = Color.Black;
        private bool lineVisible = true;

        /// <summary>
        /// Fills the area with diagonal hatching in the series color instead of solid.
        /// </summary>
        public bool UseHatch
        {
            get { return useHatch; }
            set { useHatch = value; Changed(false); }
        }

        /// <summary>
        /// The color of the line on top of the area.
        /// </summary>
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Changed(false); }
        }

        public bool LineVisible
        {
            get { return lineVisible; }
            set { lineVisible = value; Changed(false); }
        }

        internal override Color LineDrawColor
        {
            get { return lineColor; }
        }

        internal override bool LineDrawVisible
        {
            get { return lineVisible; }
        }

        internal override void Draw(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            var bottom = pane.Chart.Rect.Bottom;
            using (var brush = CreateFill())
            {
                foreach (var run in GetPixelRuns(pane, InterpolationType == InterpolationType.Constant))
                {
                    var area = new PointF[run.Length + 2];
                    run.CopyTo(area, 0);
                    area[run.Length] = new PointF(run[run.Length - 1].X, bottom);
                    area[run.Length + 1] = new PointF(run[0].X, bottom);
                    g.FillPolygon(brush, area);
                }
            }
            base.Draw(g, pane, pos, scaleFactor);
        }

        internal override void DrawLegendKey(Graphics g, GraphPane pane, RectangleF rect, float scaleFactor)
        {
            using (var brush = CreateFill())
            using (var pen = new Pen(lineColor))
            {
                DrawAreaLegendKey(g, rect, brush, lineVisible ? pen : null);
            }
        }

        private Brush CreateFill()
        {
            return useHatch
                       ? new HatchBrush(HatchStyle.BackwardDiagonal, Color, Color.Transparent)
                       : new SolidBrush(Color);
        }
    }
}
