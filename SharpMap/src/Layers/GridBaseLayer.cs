/*
 * Abstract map layer that draws a grid supplied by subclasses, handing each paint to an
 * asynchronous offscreen renderer that calls back into a synchronized render method. That method
 * opens a drawing pass on the current primitives renderer (OpenGL or GDI, chosen through
 * RenderTechnology), lets the subclass draw in OnRenderCore, and switches to software rendering
 * when the OpenGL renderer throws InvalidOperationException. Projections go through one shared
 * transformation cache, and changing the transformation clears the cached envelope and the grid
 * simplifier so both are rebuilt on next use. RenderValues can shrink the grid with a quad-tree
 * simplifier before passing it to a coverage renderer, using a theme wrapper that makes -999
 * transparent in gradient themes.
 */
#region usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.ComponentModel;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using log4net;
using SharpMap.Api;
using SharpMap.CoordinateSystems.Transformations;
using GeoAPI.CoordinateSystems.Transformations;
using SharpMap.Rendering;
using Coordinate = GisSharpBlog.NetTopologySuite.Geometries.Coordinate;
using System.Runtime.CompilerServices;
using SharpMap.Rendering.Thematics;

#endregion

namespace SharpMap.Layers
{
	[DisplayName("Grid layer")]
	public abstract class GridBaseLayer : Layer
	{
        private static readonly ILog log = LogManager.GetLogger(typeof(GridBaseLayer));

        /// <summary>
        /// Contains a cache, a projection cache based on a transformation and calculated from a transformation.
        /// </summary>
	    readonly CoordinateTransformationCache transformationCache;
      
	    /// <summary>
	    /// Created in OnRenderThreaded before OnRenderCore runs, so subclass drawing code can use
	    /// it; set back to null whenever the transformation changes.
	    /// </summary>
	    protected RenderableGridSimplifier GridSimplifier;

		protected GridBaseLayer()
		{
			// Field initializers run before this body, so the setter disposes the OpenGL renderer
			// made at the field declaration, builds a fresh one and sets RenderRequired.
			RenderTechnology = SharpMap.Rendering.PrimitivesRenderer.Hardware;
            transformationCache = new CoordinateTransformationCache();
		}

	    protected abstract IRenderableGrid GetRenderableGrid();

        public override void OnRender(Graphics g, IMap map)
        {
            // Created on first render; Dispose sets it back to null.
            if (asyncRenderer == null)
            {
                asyncRenderer = new AsyncOffscreenRenderer(this);
            }

            // Hands the offscreen renderer the synchronized draw callback together with the
            // current RenderAsynchronous value.
            asyncRenderer.OnRender(g, map, OnRenderThreaded, RenderAsynchronous);
        }

        /// <summary>
        /// The instance lock is shared with the RenderTechnology and CoordinateTransformation
        /// setters and the envelope methods, so the renderer cannot be swapped or disposed while a
        /// draw is using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
	    private void OnRenderThreaded(Graphics g, IMap map)
	    {
	        if (map.Center == null)
				throw new ApplicationException("Cannot render map. View center not specified");

			if (GridSimplifier == null) 
                GridSimplifier = new RenderableGridSimplifier(transformationCache.PerformProjection);

            try
            {
                // The rectangle starts at the bottom-left world corner, for example WorldTop 100
                // and WorldHeight 40 give y = 60; the width argument is map.Zoom.
                renderer.BeginDraw(g, map.Size, new RectangleF((float)map.WorldLeft, (float)(map.WorldTop - map.WorldHeight), (float)map.Zoom, (float)map.WorldHeight));
                OnRenderCore(g);
                renderer.EndDraw();
            }
            catch (InvalidOperationException ex)
            {
                // Only failures of the OpenGL renderer are handled; any other renderer rethrows.
                if (!(renderer is OpenGLTaoRenderer))
                {
                    throw;
                }
                // Going through the setter disposes the failed renderer and installs the GDI one,
                // and RenderRequired makes the next pass redraw in software; EndDraw is not called
                // for the failed pass.
                RenderTechnology = PrimitivesRenderer.Software;
                log.ErrorFormat("Hardware (OpenGL) rendering failed, falling back to software rendering: {0}", ex.Message);
                RenderRequired = true;
            }
	    }

	    protected abstract void OnRenderCore(Graphics g);

        [PropertyGrid]
        public bool RenderAsynchronous
        {
            get { return renderAsynchronous; }
            set
            {
                renderAsynchronous = value;
                // update renderer
                RenderTechnology = renderTechnology;
            }
        }

        private bool renderAsynchronous = true;
        private AsyncOffscreenRenderer asyncRenderer;

        protected IPrimitivesRenderer renderer = new OpenGLTaoRenderer();

        private PrimitivesRenderer renderTechnology = PrimitivesRenderer.Hardware;
        
        /// <summary>
        /// software (GDI) or hardware (OpenGL) 
        /// </summary>
        [PropertyGrid]
        public PrimitivesRenderer RenderTechnology
        {
            get { return renderTechnology; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if(renderer != null)
                {
                    // The old renderer is disposed even when the new value equals the current one.
                    renderer.Dispose();
                }
                renderTechnology = value;
                switch (value)
                {
                    case PrimitivesRenderer.Software:
                        // Software drawing uses the GDI renderer inside
                        // WorldToScreenRendererWrapper; any value other than these two enum
                        // members throws.
                        renderer = new WorldToScreenRendererWrapper(new GdiPrimitivesRenderer());
                        break;
                    case PrimitivesRenderer.Hardware:
                        renderer = new OpenGLTaoRenderer();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
                RenderRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the coordinate transformation
        /// </summary>
        public override ICoordinateTransformation CoordinateTransformation
        {
            get
            {
                return base.CoordinateTransformation;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The base is set first so later reads of CoordinateTransformation see the new
                // value.
                base.CoordinateTransformation = value;

                // Clearing the cached envelope makes the next Envelope read recompute it in the
                // new target system.
                envelope = null;
                RenderRequired = true;
                transformationCache.SetTransformation(value);
                // Dropped so the next render builds a new simplifier.
                GridSimplifier = null;
            }
        }

		/// <summary>
		/// Cached layer extent; null means it is computed again on the next Envelope read.
		/// </summary>
		protected IEnvelope envelope;
        public override IEnvelope Envelope
        {
            get
            {
                // Computed from the subclass grid on first read and kept until the transformation
                // changes or a subclass resets the field.
                return envelope ?? (envelope = CalculateEnvelope(GetRenderableGrid()));
            }
        }

        /// <summary>
        /// Performs the projection (i.e. from x/y to lon/lat or to the projected x/y).
        /// 
        /// Should only be called from a locked OnRender method.
        /// </summary>
        /// <param name="world"></param>
        /// <returns></returns>
        protected ICoordinate PerformProjection(ICoordinate world)
        {
            return transformationCache.PerformProjection(world);
        }

	    [MethodImpl(MethodImplOptions.Synchronized)]
	    private IEnvelope CalculateEnvelope(IRenderableGrid grid)
        {
            var env = new Envelope();
            // Bounds of every grid vertex in layer coordinates; a grid with no vertices leaves the
            // envelope empty.
            foreach (ICoordinate coordinate in grid.Vertices)
            {
                env.ExpandToInclude(coordinate.X, coordinate.Y); 
            }

            // transformation is done here NOT at the time of projection!
            return TransformEnvelope(env);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private IEnvelope TransformEnvelope(IEnvelope inputEnvelope)
        {
            // With no transformation, the envelope stays in the layer's own coordinates.
            if (CoordinateTransformation == null) 
                return inputEnvelope;

            var minX = inputEnvelope.MinX;
            var maxX = inputEnvelope.MaxX;
            // Midpoints of each side, for example minX 0 and maxX 10 give medianX 5.
            var medianX = 0.5 * (minX + maxX);
            var minY = inputEnvelope.MinY;
            var maxY = inputEnvelope.MaxY;
            var medianY = 0.5 * (minY + maxY);

            // make 8 points of 4 corners and 4 middles (didn't use MedianX, property might have side effects!) of the envelope so it is projected 
            // correctly when the area is big and the earth is rounded. 
            var envelopePoints = new[] 
            { 
                        new Coordinate(minX, minY), new Coordinate(medianX, minY), new Coordinate(maxX, minY),  
                        new Coordinate(maxX,medianY), new Coordinate(maxX, maxY), new Coordinate(medianX, maxY),
                        new Coordinate(minX, maxY), new Coordinate(minX, medianY)
            };

            // All eight points are transformed in one TransformList call as [x, y] arrays.
            List<double[]> transformedPoints = CoordinateTransformation.MathTransform.TransformList(envelopePoints.Select(c => new[] { c.X, c.Y }).ToList());
            var outputEnvelope = new Envelope();

            foreach (double[] point in transformedPoints)
            {
                // Only the first two ordinates of each result are used, and the output is the
                // bounding box of these eight points alone.
                outputEnvelope.ExpandToInclude(new Coordinate(point[0], point[1]));
            }
           
            return outputEnvelope;
        }

        protected void RenderValues(IGridCoverageRenderer coverageRenderer, IList<double> values = null)
        {
            // With ReduceValuesAsWell, values goes by ref so the simplifier can reduce it together
            // with the grid and keep one value per remaining element; otherwise the values are
            // passed on unreduced.
            var reducedRenderableGrid = coverageRenderer.ReduceValuesAsWell 
                ? GetQuadTreeOptimizedGrid(GetRenderableGrid(), coverageRenderer.ElementTypeToReduceBeforeRendering, coverageRenderer.FixedPixelSizeOfElements, ref values)
                : GetQuadTreeOptimizedGrid(GetRenderableGrid(), coverageRenderer.ElementTypeToReduceBeforeRendering, coverageRenderer.FixedPixelSizeOfElements);

            // The layer theme is wrapped so -999 values are drawn transparent by gradient themes.
            coverageRenderer.Render(renderer, reducedRenderableGrid, PerformProjection, new TransparentMissingValueTheme(Theme), values, null);
        }

        /// <summary>
        /// Overload for callers with no values; whatever reduced list the simplifier returns is
        /// discarded.
        /// </summary>
        protected IRenderableGrid GetQuadTreeOptimizedGrid(IRenderableGrid renderableGrid, GridElementType elementType, int fixedSize = -1)
        {
            IList<double> values = null;
            return GetQuadTreeOptimizedGrid(renderableGrid, elementType , fixedSize, ref values);
        }

        protected IRenderableGrid GetQuadTreeOptimizedGrid(IRenderableGrid renderableGrid, GridElementType elementType, int fixedSize, ref IList<double> values)
        {
            // When OptimizeRendering is false, which is the default for this auto-property, the
            // grid and values are returned untouched.
            if (!OptimizeRendering) return renderableGrid;
            // The layer itself is passed so the simplifier can read its state.
            return GridSimplifier.GetQuadTreeOptimizedGrid(this, renderableGrid, elementType, fixedSize, ref values );
        }

		[PropertyGrid]
		public bool OptimizeRendering { get; set; }

		/// <summary>
		/// Overridden only to carry the PropertyGrid attribute; reads and writes go straight to the
		/// base.
		/// </summary>
		[PropertyGrid]
		public override float Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				base.Opacity = value;
			}
		}

        public override void Dispose(bool disposeDataSource)
        {
            // Releases the offscreen renderer, then the primitives renderer, then the base layer,
            // nulling each field after disposal.
            if (asyncRenderer != null)
            {
                asyncRenderer.Dispose();
                asyncRenderer = null;
            }

            if (renderer != null)
            {
                renderer.Dispose();
                renderer = null;
            }
            
            base.Dispose(disposeDataSource);
        }

        #region Projection Properties

        /// <summary>
        /// Gets the name of the <see cref="CoordinateSystem"/> used for the <see cref="CoordinateTransformation"/>
        /// </summary>
        [PropertyGrid]
        [Category("Coordinates")]
        [DisplayName("Map coordinate system")]
        [Description("Coordinate system (geographic or projected) on which the map is represented.")]
        public string MapCoordinateSystem
        {
            get
            {
                if (CoordinateTransformation != null && CoordinateTransformation.TargetCS != null)
                {
                    return CoordinateTransformation.TargetCS.Name;
                }
                // Placeholder shown when there is no transformation or it has no target system.
                return "<empty>";
            }
        }

        /// <summary>
        /// Gets the name of the <see cref="CoordinateSystem"/> in which the layercontents is declared
        /// </summary>
        [PropertyGrid]
        [Category("Coordinates")]
        [DisplayName("Layer contents coordinate system")]
        [Description("Coordinate system (geographic or projected) in which the objects contained in the selected layer are declared.")]
        public string LayerCoordinateSystem
        {
            get
            {
                if (CoordinateSystem != null)
                {
                    return CoordinateSystem.Name;
                }
                return "<empty>";
            }
        }
        #endregion

        /// <summary>
        /// Forwards every member to the wrapped theme except GetFillColor, which may substitute
        /// transparency.
        /// </summary>
        class TransparentMissingValueTheme : ITheme, ICloneable
        {
            readonly ITheme theme;

            public  object Clone()
            {
               // The wrapped theme must implement ICloneable, otherwise the cast throws
               // InvalidCastException.
               return new TransparentMissingValueTheme((ITheme)((ICloneable)theme).Clone());
            }

            public IStyle GetStyle(IFeature feature)
            {
                return theme.GetStyle(feature);
            }

            public IStyle GetStyle<T>(T value) where T : IComparable<T>, IComparable
            {
                return theme.GetStyle(value);
            }

            public IEventedList<IThemeItem> ThemeItems
            {
                get { return theme.ThemeItems;}
                set { theme.ThemeItems = value; }
            }

            public Color GetFillColor<T>(T value) where T : IComparable
            {
                // Transparent only when the wrapped theme is a GradientTheme and the value is a
                // double within 0.00001 of -999, so -999.000004 becomes transparent while -998.99,
                // or -999 passed as a float or int, gets the wrapped theme's colour.
                if (theme is GradientTheme && value is double && Math.Abs(Convert.ToDouble(value) - -999d) < 0.00001) return Color.Transparent;
                return theme.GetFillColor(value);
            }

            public string AttributeName { get { return theme.AttributeName; } }

            public void ScaleTo(double min, double max)
            {
                theme.ScaleTo(min, max);
            }

            public TransparentMissingValueTheme(ITheme theme)
            {
                this.theme = theme;
            }
        }
	}
}
