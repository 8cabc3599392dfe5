/*
 * Draws a shaded band over the plot's height at a left and width held in client pixels, and lets
 * the mouse move or resize it. A left press picks a grip (inside, left edge or right edge) and
 * records the press x with the band's left and width. Each move recomputes the band from that
 * recorded state and the total mouse offset, not from the previous move. Releasing ends the grip;
 * with no button down, hovering only sets the cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// The shaded band of a <see cref="ChartView"/> (see <see cref="IRectangleTool"/>): dragged by
    /// its inside, resized by its edges (within 3 pixels).
    /// </summary>
    internal sealed class RectangleTool : IRectangleTool, IChartTool
    {
        private const int GrabDistance = 3;
        private readonly ChartView view;
        private bool active = true;
        private int left;
        private int width;
        private Grip grip;
        private int gripX;
        private int gripLeft;
        private int gripWidth;

        internal RectangleTool(ChartView view)
        {
            this.view = view;
            Enabled = true;
            AllowResize = true;
        }

        private enum Grip
        {
            None,
            Inside,
            LeftEdge,
            RightEdge
        }

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                view.InvalidateChart();
            }
        }

        public bool Enabled { get; set; }

        public bool AllowResize { get; set; }

        public int Left
        {
            get { return left; }
            set
            {
                left = value;
                view.InvalidateChart();
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                view.InvalidateChart();
            }
        }

        void IChartTool.Paint(Graphics g)
        {
            if (!active)
            {
                return;
            }
            var plot = view.Pane.Chart.Rect;
            using (var brush = new SolidBrush(Color.FromArgb(60, Color.SteelBlue)))
            {
                g.FillRectangle(brush, left, plot.Top, width, plot.Height);
            }
            g.DrawRectangle(Pens.SteelBlue, left, plot.Top, width, plot.Height);
        }

        bool IChartTool.OnMouseDown(MouseEventArgs e)
        {
            // State is recorded on every press, but only a left press on a grip starts a drag.
            grip = e.Button == MouseButtons.Left ? FindGrip(e.Location) : Grip.None;
            gripX = e.X;
            gripLeft = left;
            gripWidth = width;
            return grip != Grip.None;
        }

        bool IChartTool.OnMouseMove(MouseEventArgs e)
        {
            if (grip != Grip.None)
            {
                var dx = e.X - gripX;
                // Inside moves left and keeps the width; the left edge moves left and shrinks the
                // width by the same amount; the right edge only changes the width.
                left = grip == Grip.RightEdge ? gripLeft : gripLeft + dx;
                width = grip == Grip.Inside ? gripWidth : grip == Grip.LeftEdge ? gripWidth - dx : gripWidth + dx;
                // Dragging an edge past the other flips the band: the left edge pressed at 100
                // with width 50 and the mouse at 170 give dx 70, left 170 and width -20, turned
                // into left 150 and width 20. The grip stays LeftEdge, so later moves still
                // compute from the press.
                if (width < 0)
                {
                    left += width;
                    width = -width;
                }
                view.InvalidateChart();
                return true;
            }
            var hover = e.Button == MouseButtons.None ? FindGrip(e.Location) : Grip.None;
            if (hover == Grip.None)
            {
                return false;
            }
            view.SetCursor(hover == Grip.Inside ? Cursors.SizeAll : Cursors.SizeWE);
            return true;
        }

        bool IChartTool.OnMouseUp(MouseEventArgs e)
        {
            var wasGripped = grip != Grip.None;
            grip = Grip.None;
            return wasGripped;
        }

        private Grip FindGrip(Point location)
        {
            var plot = view.Pane.Chart.Rect;
            // Only the plot's vertical extent limits grabbing; x is checked against the band
            // alone.
            if (!active || !Enabled || location.Y < plot.Top || location.Y > plot.Bottom)
            {
                return Grip.None;
            }
            // The left edge is tested first, so on a band 6 pixels wide or less, a point within 3
            // pixels of both edges grabs the left edge.
            if (AllowResize && Math.Abs(location.X - left) <= GrabDistance)
            {
                return Grip.LeftEdge;
            }
            if (AllowResize && Math.Abs(location.X - (left + width)) <= GrabDistance)
            {
                return Grip.RightEdge;
            }
            return location.X >= left && location.X <= left + width ? Grip.Inside : Grip.None;
        }
    }
}
