/*
 * Converts world coordinates into pixel coordinates and forwards each drawing call to a wrapped
 * renderer. BeginDraw stores the mapping from the world bounds and destination size, so it must
 * run before any drawing call. The inner renderer is given bounds equal to the pixel size, so it
 * draws the converted values one to one. Colors, end-of-drawing and disposal pass through
 * unchanged.
 */
namespace SharpMap.Rendering
{
    using System.Drawing;

    /// <summary>
    /// Adapts world drawing functions to a screen rendererer.
    /// </summary>
    public class WorldToScreenRendererWrapper : IPrimitivesRenderer
    {
        private readonly IPrimitivesRenderer actualRenderer;
        /// <summary>
        /// The world point that maps to pixel (0,0), and the world units per pixel, all set by
        /// BeginDraw.
        /// </summary>
        private float worldLeft;
        private float worldTop;
        private float pixelWidth;
        private float pixelHeight;
        public void BeginDraw(Graphics g, Size destinationSize, RectangleF worldBounds)
        {
            worldLeft = worldBounds.Left;
            // Bottom is Y plus Height, the largest world Y; it becomes screen row 0 because screen
            // Y grows downward.
            worldTop = worldBounds.Bottom;
            pixelWidth = worldBounds.Width/destinationSize.Width;
            // A zero destination width or height gives a non-finite scale.
            pixelHeight = worldBounds.Height/destinationSize.Height;
            actualRenderer.BeginDraw(g, destinationSize, new RectangleF(0, 0, destinationSize.Width, destinationSize.Height));
        }

        public void SetDrawColor(Color c)
        {
            actualRenderer.SetDrawColor(c);
        }

        public void SetFillColor(Color c)
        {
            actualRenderer.SetFillColor(c);
        }

        public void DrawLine(float wx1, float wy1, float wx2, float wy2, float width = 1)
        {
           actualRenderer.DrawLine(WorldToScreenX(wx1), WorldToScreenY(wy1), WorldToScreenX(wx2), WorldToScreenY(wy2), width);
        }

        public void FillCircle(PointF circle, float diameter)
        {
            // The diameter is passed unscaled, so it is in pixels.
            actualRenderer.FillCircle(new PointF(WorldToScreenX(circle.X), WorldToScreenY(circle.Y)), diameter);
        }

        public void FillPolygon(PointF[] points)
        {
            actualRenderer.FillPolygon(WorldToScreen(points));
        }

        public void FillPolygon(PointF[] points, Color[] colors)
        {
            actualRenderer.FillPolygon(WorldToScreen(points), colors);
        }

        public void EndDraw()
        {
            actualRenderer.EndDraw();
        }

        public void DrawText(PointF location, string text)
        {
            actualRenderer.DrawText(new PointF(WorldToScreenX(location.X), WorldToScreenY(location.Y)), text);
        }

        public WorldToScreenRendererWrapper(IPrimitivesRenderer actualRenderer)
        {
            this.actualRenderer = actualRenderer;
        }

        public void Dispose()
        {
            actualRenderer.Dispose();
        }

        private PointF[] WorldToScreen(PointF[] points)
        {
            // Results go to a new array, leaving the caller's points unchanged.
            var result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i].X = WorldToScreenX(points[i].X);
                result[i].Y = WorldToScreenY(points[i].Y);
            }
            return result;
        }

        private float WorldToScreenX(float x)
        {
            return (x - worldLeft)/pixelWidth;
        }

        private float WorldToScreenY(float y)
        {
            // Bounds (0,0,100,50) on 200x100 pixels give scale 0.5 and worldTop 50, so y 40 maps
            // to (50-40)/0.5 = 20.
            return (worldTop - y)/pixelHeight;
        }
    }
}
