/*
 * Measures between two chart points chosen by clicks, drawing a dashed line, end marks and a box
 * with the differences. pointCount cycles 0, 1, 2, 0: the first click fixes both points there,
 * moves then carry the second point, the second click fixes it and the third clears the
 * measurement. Points are kept in axis values and turned into pixels on each paint, so the
 * measurement stays on its data through zoom and pan.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// The ruler of a <see cref="ChartView"/> (see <see cref="IRulerTool"/>). A click is a press and
    /// release within 3 pixels, so dragging still zooms or pans the chart.
    /// </summary>
    public class RulerTool : IRulerTool, IChartTool
    {
        private const int ClickTolerance = 3;
        private readonly ChartView view;
        private bool active = true;
        private int pointCount;
        private double x1, y1, x2, y2;
        private Point pressLocation;

        internal RulerTool(ChartView view)
        {
            this.view = view;
            Enabled = true;
            Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Whether the ruler is on; switching it on or off removes the measurement.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                pointCount = 0;
                view.InvalidateChart();
            }
        }

        public bool Enabled { get; set; }

        public Cursor Cursor { get; set; }

        public Func<object, object, string> DifferenceToString { get; set; }

        private bool IsWorking
        {
            get { return active && Enabled; }
        }

        void IChartTool.Paint(Graphics g)
        {
            if (!active || pointCount == 0)
            {
                return;
            }
            var start = view.ToPixels(x1, y1);
            var end = view.ToPixels(x2, y2);
            using (var pen = new Pen(Color.Black) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(pen, start, end);
            }
            g.FillRectangle(Brushes.Black, start.X - 2, start.Y - 2, 5, 5);
            g.FillRectangle(Brushes.Black, end.X - 2, end.Y - 2, 5, 5);

            var text = GetText();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var size = g.MeasureString(text, view.Font);
            // The box sits 10 pixels right of and below the end point and flips to the other side
            // where it would leave the client area: with client width 400, end x 380 and box width
            // 60, the right edge 450 moves the box to x 310.
            var box = new RectangleF(end.X + 10, end.Y + 10, size.Width + 6, size.Height + 4);
            if (box.Right > view.ClientSize.Width)
            {
                box.X = end.X - 10 - box.Width;
            }
            if (box.Bottom > view.ClientSize.Height)
            {
                box.Y = end.Y - 10 - box.Height;
            }
            using (var brush = new SolidBrush(Color.FromArgb(230, Color.LightYellow)))
            {
                g.FillRectangle(brush, box);
            }
            g.DrawRectangle(Pens.DimGray, box.X, box.Y, box.Width, box.Height);
            g.DrawString(text, view.Font, Brushes.Black, box.X + 3, box.Y + 2);
        }

        bool IChartTool.OnMouseDown(MouseEventArgs e)
        {
            pressLocation = e.Location;
            // Only the press location is kept, to tell a click from a drag on release; returning
            // false lets the press go on as usual.
            return false;
        }

        bool IChartTool.OnMouseMove(MouseEventArgs e)
        {
            // Moves with a button down are ignored, so a zoom or pan drag does not move the second
            // point.
            if (!IsWorking || e.Button != MouseButtons.None || !view.IsInPlot(e.Location))
            {
                return false;
            }
            // A null Cursor falls back to the cross.
            view.SetCursor(Cursor ?? Cursors.Cross);
            if (pointCount == 1)
            {
                view.ToValues(e.Location, out x2, out y2);
                view.InvalidateChart();
            }
            return true;
        }

        bool IChartTool.OnMouseUp(MouseEventArgs e)
        {
            // A click is a left release in the plot within 3 pixels of the press on each axis:
            // pressed at (50, 50), a release at (53, 52) counts, one at (54, 50) does not.
            if (!IsWorking || e.Button != MouseButtons.Left || !view.IsInPlot(e.Location)
                || Math.Abs(e.X - pressLocation.X) > ClickTolerance || Math.Abs(e.Y - pressLocation.Y) > ClickTolerance)
            {
                return false;
            }
            if (pointCount == 0)
            {
                view.ToValues(e.Location, out x1, out y1);
                x2 = x1;
                y2 = y1;
            }
            else if (pointCount == 1)
            {
                view.ToValues(e.Location, out x2, out y2);
            }
            // The third click only wraps the count to 0, which Paint treats as no measurement.
            pointCount = (pointCount + 1) % 3;
            view.InvalidateChart();
            // The chart still ends its press (no zoom for so small a drag).
            return false;
        }

        private string GetText()
        {
            // On a time axis the x difference is taken as days: 0.5 becomes a TimeSpan of 12
            // hours.
            var dx = view.IsTimeAxis
                         ? (object)TimeSpan.FromTicks((long)Math.Round((x2 - x1) * TimeSpan.TicksPerDay))
                         : x2 - x1;
            var dy = y2 - y1;
            if (DifferenceToString != null)
            {
                return DifferenceToString(dx, dy);
            }
            // Without a formatter both values use four significant digits in invariant culture, so
            // 1234.567 shows as 1235.
            var dxText = dx is double ? ((double)dx).ToString("G4", CultureInfo.InvariantCulture) : dx.ToString();
            return "dx = " + dxText + Environment.NewLine + "dy = " + dy.ToString("G4", CultureInfo.InvariantCulture);
        }
    }
}
