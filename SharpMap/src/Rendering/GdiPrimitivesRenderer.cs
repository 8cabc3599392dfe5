/*
 * Draws map primitives onto a Graphics by switching between GDI+ calls (fills, circles, text) and
 * raw GDI calls (lines through a device context). BeginDraw stores the Graphics and starts in GDI+
 * mode. Each primitive then switches to the mode it needs, and EndDraw gives the device context
 * back. The last pen and the last brush stay alive between draws and are freed only by Dispose, so
 * one instance can serve several BeginDraw/EndDraw rounds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using log4net;

namespace SharpMap.Rendering
{
    public class GdiPrimitivesRenderer : IPrimitivesRenderer, IDisposable
    {
        /// <summary>
        /// True while the Graphics is usable directly; false while hdc is held. While a device
        /// context is held, GDI+ calls on the same Graphics cannot be used, so every primitive
        /// switches mode first.
        /// </summary>
        private bool gdiPlusMode;

        private IntPtr hdc;
        private Graphics graphics;

        private IntPtr lastPenPtr;
        private SolidBrush lastBrush;

        /// <summary>
        /// Pixels by which gradient polygons are pushed outward, and by which their fill rectangle
        /// is inflated.
        /// </summary>
        const float growSize = 1f;

        [DllImport("gdi32.dll")]
        static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);
        [DllImport("gdi32.dll")]
        static extern bool MoveToEx(IntPtr hdc, int X, int Y, IntPtr lpPoint);
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        [DllImport("gdi32.dll")]
        static extern IntPtr CreatePen(int fnPenStyle, int nWidth, uint crColor);

        public void BeginDraw(Graphics g, Size size, RectangleF worldBounds)
        {
            // Coordinates must already be in pixels, so the world width has to match the pixel
            // width within 0.01.
            if (Math.Abs(worldBounds.Width - size.Width) > 0.01)
                throw new InvalidOperationException("Use WorldToScreen wrapper before using this renderer");

            g.InterpolationMode = InterpolationMode.Low;
            g.SmoothingMode = SmoothingMode.None;
            g.PixelOffsetMode = PixelOffsetMode.None;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;

            this.graphics = g;
            // Drawing starts in GDI+ mode, so hdc is only obtained once the first line-related
            // call needs it.
            this.gdiPlusMode = true;
        }
        public void SetDrawColor(Color c)
        {
            SwitchToGdi();

            // Style 0 with width 1 asks for a solid one-pixel pen. ToWin32 gives a COLORREF, so
            // any alpha in c has no effect on lines.
            var newPenPtr = CreatePen(0, 1, (uint)ColorTranslator.ToWin32(c));
            // Selecting the new pen replaces the old one in the DC before the old one is deleted.
            SelectObject(hdc, newPenPtr);
            DisposeLastPen();
            lastPenPtr = newPenPtr;
        }

        public void SetFillColor(Color c)
        {
            SwitchToGdiPlus();


            // An equal color keeps the existing brush, so repeated fills with one color do not
            // create new brushes.
            if (lastBrush != null)
            {
                if (lastBrush.Color.Equals(c))
                    return;
            }

            if (lastBrush != null)
            {
                lastBrush.Dispose();
                lastBrush = null;
            }

            lastBrush = new SolidBrush(c);
        }

        /// <summary>
        /// The coordinates are cut to whole pixels. The width argument is not used here, because
        /// the pen was created with width 1 in SetDrawColor.
        /// </summary>
        public void DrawLine(float x1, float y1, float x2, float y2, float width = 1)
        {
            SwitchToGdi();

            MoveToEx(hdc, (int)x1, (int)y1, IntPtr.Zero);
            LineTo(hdc, (int)x2, (int)y2);
        }

        public void FillCircle(PointF circle, float diameter)
        {
            SwitchToGdiPlus();

            float radius = diameter / 2;

            graphics.FillEllipse(lastBrush, circle.X - radius, circle.Y - radius, diameter, diameter);
        }

        #region Triangle

        public void FillPolygon(PointF[] points)
        {
            SwitchToGdiPlus();

            graphics.FillPolygon(lastBrush, points);
        }

        /// <summary>
        /// Fills a polygon with a color blend. The gradient brush is centred on the first point in
        /// colors[0], and colors also gives the edge colors, one per point in order.
        /// </summary>
        public void FillPolygon(PointF[] points, Color[] colors)
        {
            SwitchToGdiPlus();

            var originalMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.None;

            var minX = float.MaxValue;
            var maxX = float.MinValue;

            var minY = float.MaxValue;
            var maxY = float.MinValue;

            foreach (var point in points)
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);

                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }

            // Inflating by growSize makes the filled rectangle cover the grown polygon below, so
            // the brush area is never clipped by the rectangle.
            var boundingBox = RectangleF.FromLTRB(minX, minY, maxX, maxY);
            boundingBox.Inflate(growSize, growSize);

            points = GrowPolygon(points, boundingBox);

            using (var brush = new PathGradientBrush(points)
                                   {
                                       CenterColor = colors[0],
                                       CenterPoint = points[0],
                                       SurroundColors = colors
                                   })
            {
                // Only the part of the rectangle that lies inside the brush path gets painted, so
                // the result is the grown polygon.
                graphics.FillRectangle(brush, boundingBox);
            }


            graphics.SmoothingMode = originalMode;
        }

        /// <summary>
        /// Moves every vertex growSize pixels away from the box centre on each axis, so
        /// neighbouring polygons overlap slightly. Example: the points (0,0), (10,0), (0,10) with
        /// the box from -1 to 11 have the centre (5,5) and become (-1,-1), (11,-1), (-1,11). A
        /// coordinate that lies exactly on the centre moves toward the smaller side.
        /// </summary>
        private static PointF[] GrowPolygon(PointF[] points, RectangleF boundingBox)
        {

            var centerX = boundingBox.Left + (boundingBox.Right - boundingBox.Left) / 2;
            var centerY = boundingBox.Bottom + (boundingBox.Top - boundingBox.Bottom) / 2;

            var grownPoints = new PointF[points.Length];
            for (int index = 0; index < points.Length; index++)
            {
                var x = points[index].X;
                var y = points[index].Y;

                grownPoints[index].X = x > centerX ? x + growSize : x - growSize;
                grownPoints[index].Y = y > centerY ? y + growSize : y - growSize;
            }

            return grownPoints;
        }

        private void DisposeLastPen()
        {
            if (lastPenPtr != IntPtr.Zero)
            {
                DeleteObject(lastPenPtr);
                lastPenPtr = IntPtr.Zero;
            }
        }

        private void SwitchToGdi()
        {

            if (!(gdiPlusMode))
                return;

            gdiPlusMode = false;

            // A pen chosen before the switch is selected again into the new device context, so
            // lines keep the color set by SetDrawColor.
            hdc = graphics.GetHdc();
            if (lastPenPtr != IntPtr.Zero)
                SelectObject(hdc, lastPenPtr);
        }

        private void SwitchToGdiPlus()
        {
            if (gdiPlusMode)
                return;
            gdiPlusMode = true;

            if (hdc != IntPtr.Zero)
                graphics.ReleaseHdc(hdc);

            hdc = IntPtr.Zero;
        }

        public void Dispose()
        {
            DisposeLastPen();
            if (lastBrush != null)
            {
                lastBrush.Dispose();
                lastBrush = null;
            }
        }

        public void EndDraw()
        {
            // The device context is only held in GDI mode, so it must be released here before the
            // Graphics is dropped.
            if (!gdiPlusMode)
            {
                graphics.ReleaseHdc(hdc);
                hdc = IntPtr.Zero;
            }
            graphics = null;
        }
        #endregion

        public void DrawText(PointF location, string text)
        {
            SwitchToGdiPlus();

            graphics.DrawString(text, SystemFonts.DefaultFont, lastBrush, location);
        }
    }
}
