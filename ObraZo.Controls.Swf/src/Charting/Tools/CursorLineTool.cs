/*
 * Draws one draggable line across the plot at a chart value and moves it with the mouse. The value
 * is kept in axis units and turned into a pixel position on each paint and hit test, so the line
 * follows zoom and pan. A left press near the line starts a drag; moves then set the value from
 * the mouse position and raise ValueChanged, and the release ends the drag. With no button down,
 * hovering over the line only changes the cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// The cursor line of a <see cref="ChartView"/> (see <see cref="ICursorLineTool"/>): grabbed
    /// within 4 pixels and dragged within the plot area.
    /// </summary>
    internal sealed class CursorLineTool : ICursorLineTool, IChartTool
    {
        private const int GrabDistance = 4;
        private readonly ChartView view;
        private readonly CursorLineToolStyles style;
        private readonly Color color;
        private readonly int width;
        private readonly DashStyle dashStyle;
        private bool active = true;
        private double xValue;
        private double yValue;
        private bool dragging;

        internal CursorLineTool(ChartView view, CursorLineToolStyles style, Color color, int width, DashStyle dashStyle)
        {
            this.view = view;
            this.style = style;
            this.color = color;
            this.width = width;
            this.dashStyle = dashStyle;
            Enabled = true;
        }

        public event EventHandler ValueChanged;

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                // Hiding the line also ends a drag in progress, so later moves no longer shift it.
                dragging &= value;
                view.InvalidateChart();
            }
        }

        public bool Enabled { get; set; }

        public double XValue
        {
            get { return xValue; }
            set
            {
                xValue = value;
                view.InvalidateChart();
            }
        }

        public double YValue
        {
            get { return yValue; }
            set
            {
                yValue = value;
                view.InvalidateChart();
            }
        }

        private bool IsVertical
        {
            get { return style == CursorLineToolStyles.Vertical; }
        }

        /// <summary>
        /// The place of the line in pixels: an x for a vertical line, a y for a horizontal one.
        /// </summary>
        private float Position
        {
            get
            {
                return IsVertical
                           ? view.Pane.XAxis.Scale.Transform(xValue)
                           : view.Pane.YAxis.Scale.Transform(yValue);
            }
        }

        void IChartTool.Paint(Graphics g)
        {
            if (!active)
            {
                return;
            }
            var plot = view.Pane.Chart.Rect;
            var position = Position;
            // A line whose pixel position falls outside the plot rectangle is not drawn at all.
            if (IsVertical ? position < plot.Left || position > plot.Right : position < plot.Top || position > plot.Bottom)
            {
                return;
            }
            using (var pen = new Pen(color, width) { DashStyle = dashStyle })
            {
                if (IsVertical)
                {
                    g.DrawLine(pen, position, plot.Top, position, plot.Bottom);
                }
                else
                {
                    g.DrawLine(pen, plot.Left, position, plot.Right, position);
                }
            }
        }

        bool IChartTool.OnMouseDown(MouseEventArgs e)
        {
            dragging = e.Button == MouseButtons.Left && IsOnLine(e.Location);
            return dragging;
        }

        bool IChartTool.OnMouseMove(MouseEventArgs e)
        {
            if (dragging)
            {
                double x, y;
                // The mouse point goes through ClampToPlot before it is turned into values; only
                // the coordinate matching the line's direction is kept and the other is dropped.
                view.ToValues(view.ClampToPlot(e.Location), out x, out y);
                if (IsVertical)
                {
                    xValue = x;
                }
                else
                {
                    yValue = y;
                }
                view.InvalidateChart();
                // ValueChanged is raised only here, during a drag; the XValue and YValue setters
                // do not raise it.
                ValueChanged?.Invoke(this, EventArgs.Empty);
                return true;
            }
            // Hovering with any button down, or away from the line, returns false and leaves the
            // cursor alone.
            if (e.Button != MouseButtons.None || !IsOnLine(e.Location))
            {
                return false;
            }
            view.SetCursor(IsVertical ? Cursors.SizeWE : Cursors.SizeNS);
            return true;
        }

        bool IChartTool.OnMouseUp(MouseEventArgs e)
        {
            var wasDragging = dragging;
            dragging = false;
            return wasDragging;
        }

        private bool IsOnLine(Point location)
        {
            // Example: a vertical line at pixel x 100 is grabbed from x 96 to 104 and missed at
            // 105; a hidden or disabled line, or a point outside the plot, never counts.
            return active && Enabled && view.IsInPlot(location)
                   && Math.Abs((IsVertical ? location.X : location.Y) - Position) <= GrabDistance;
        }
    }
}
