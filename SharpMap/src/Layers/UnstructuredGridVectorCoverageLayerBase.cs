/*
 * Draws a two-component coverage as arrows, taking components 0 and 1 as the x and y parts of a
 * vector at each point a subclass supplies. Rendering first copies the map's view into fields.
 * Then, for each point, it projects the location and the vector's tip to pixels, colors the pen by
 * the vector's magnitude through the theme, and draws a line, or a small ellipse for very short
 * vectors. Arrows are scaled so the longest one spans the extent's diagonal divided by
 * VectorScale.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ObraZo.Functions;
using ObraZo.Utils.ComponentModel;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;

namespace SharpMap.Layers
{
    /// <summary>
    /// Layer used to render fm models
    /// </summary>
    public abstract class UnstructuredGridVectorCoverageLayerBase : UnstructuredGridCoverageBaseLayer
    {
        protected UnstructuredGridVectorCoverageLayerBase()
        {
            // With a scale of 100, the longest arrow is one hundredth of the extent's diagonal;
            // for a 1000-unit diagonal that is 10 units.
            VectorScale = 100; // from old fm - used for rendering of vectors
        }

        protected override void OnRenderCore(Graphics g)
        {
            // Exactly two components are required; any other count throws.
            if (coverage.Components.Count != 2)
            {
                throw new NotImplementedException();
            }

            // PrepareForRender must run first, because WorldToPixel reads the fields it sets.
            PrepareForRender();
            RenderVectors(g);
        }

        protected override Type GetGeometryType()
        {
            // Arrows are lines, so the style of the generated theme is built for line strings.
            return typeof(ILineString);
        }

        /// <summary>
        /// Use property grid to set value
        /// </summary>
        [PropertyGrid]
        public double VectorScale { get; set; }

        /// <summary>
        /// Returns each vector's length sqrt(x²+y²), so (3, 4) gives 5, and passes out the largest
        /// length through maxMagnitude.
        /// </summary>
        private static double[] CalculateMagnitudes(IList<double> xs, IList<double> ys, out double maxMagnitude)
        {
            var magnitudes = new double[xs.Count];

            maxMagnitude = Math.Sqrt(Math.Pow((double)xs[0], 2) + Math.Pow((double)ys[0], 2));
            
            for (int i = 0; i < xs.Count; i++)
            {
                magnitudes[i] = Math.Sqrt(Math.Pow((double)xs[i], 2) + Math.Pow((double)ys[i], 2));
                maxMagnitude = Math.Max(magnitudes[i], maxMagnitude);
            }

            return magnitudes;
        }

        protected override void GetMinMax(out double pMin, out double pMax)
        {
            if (coverage.Components.Count != 2)
            {
                base.GetMinMax(out pMin, out pMax);
                return;
            }

            // The range runs from 0 to the length of a vector built from the largest absolute x
            // and y; for example, x in -3..1 and y in 0..4 give 0..5, which bounds every
            // magnitude.
            var maxX = Math.Max(Math.Abs((double) coverage.Components[0].MinValue),
                                Math.Abs((double) coverage.Components[0].MaxValue));

            var maxY = Math.Max(Math.Abs((double)coverage.Components[1].MinValue),
                                Math.Abs((double)coverage.Components[1].MaxValue));

            pMin = 0;
            pMax = Math.Sqrt(Math.Pow(maxX, 2) + Math.Pow(maxY, 2));
        }

        // rendering
        
        private double worldLeft;
        private double worldTop;
        private double pixelWidth;
        private double pixelHeight;
        /// <summary>
        /// Reused by every WorldToPixel call; callers receive a copy because PointF is a struct.
        /// </summary>
        private PointF result;


        private void PrepareForRender()
        {
            var map = Map;
            worldLeft = map.WorldLeft;
            worldTop = map.WorldTop;
            pixelWidth = map.PixelWidth;
            pixelHeight = Map.PixelHeight;

            result = new PointF();
        }

        /// <summary>
        /// Projects the point, then converts it to pixels from the view's top-left corner with y
        /// flipped: a point one pixelWidth right of worldLeft and one pixelHeight below worldTop
        /// gives (1, 1).
        /// </summary>
        private PointF WorldToPixel(ICoordinate world)
        {
            var pointProjected = PerformProjection(world);

            result.X = (float)((pointProjected.X - worldLeft) / pixelWidth);
            result.Y = (float)((worldTop - pointProjected.Y) / pixelHeight);

            return result;
        }


        protected abstract int GetPointCount(UnstructuredGrid grid);
        protected abstract ICoordinate GetPoint(UnstructuredGrid grid, int i);

        protected virtual void RenderVectors(Graphics g)
        {
            IList<double> xs = GetCurrentValues();
            if (xs.Count == 0)
            {
                return;
            }

            IList<double> ys = GetCurrentValues(1);

            double maxMagnitude;
            double[] magnitudes = CalculateMagnitudes(xs, ys, out maxMagnitude);

            var grid = coverage.Grid;
            IEnvelope envelope = Envelope ?? grid.GetExtents();
            // Diagonal of the layer's envelope, or of the grid's extent when the layer has none.
            // maxMagnitude is then turned into a factor from value units to world units; if every
            // vector is zero it stays 0, and each arrow collapses onto its base.
            var maxMedian = Math.Sqrt(Math.Pow(envelope.Width, 2) + Math.Pow(envelope.Height, 2));

            // normalize maxMagnitude
            if (maxMagnitude > 0) maxMagnitude = maxMedian / (maxMagnitude * VectorScale);

            // Points come from the subclass and must line up by index with the values:
            // magnitudes[i], xs[i] and ys[i] all belong to point i.
            int n = GetPointCount(grid);
            for (int i = 0; i < n; i++)
            {
                var point = GetPoint(grid, i);

                var pen = new Pen(Theme.GetFillColor(magnitudes[i]), 3f)
                {
                    EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor
                };

                using (pen)
                {
                    PointF from = WorldToPixel(point);
                    // Points that project beyond ±100000 pixels are skipped; the using block still
                    // disposes the pen.
                    if (from.X < -100000 || from.X > 100000 || from.Y < -100000 || from.Y > 100000)
                    {
                        continue;
                    }

                    var coordinate = new Coordinate(point.X + maxMagnitude * xs[i],
                                                              point.Y + maxMagnitude * ys[i]);
                    PointF to = WorldToPixel(coordinate);

                    float deltaX = Math.Abs(to.X - from.X);
                    float deltaY = Math.Abs(to.Y - from.Y);


                    // When the tip lies within half a pixel of the base in both directions, a
                    // 2-pixel ellipse is drawn instead, so zero-length vectors stay visible.
                    if (deltaX < 0.5f && deltaY < 0.5f)
                    {                        
                        g.DrawEllipse(pen, from.X, from.Y, 2, 2);
                    }
                    else
                    {
                        g.DrawLine(pen, from, to);
                    }
                }
            }
        }
    }
}
