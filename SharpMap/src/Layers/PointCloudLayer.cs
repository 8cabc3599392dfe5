/*
 * A map layer that draws a set of point samples, each carrying a value, either as points or as
 * value labels, using an OpenGL or a GDI primitives renderer. Setting DataSource copies the
 * features into a sample list, subscribes to feature changes and clears the cached envelope and
 * value range, which are rebuilt on their next read. OnRender hands drawing to an offscreen
 * renderer that calls OnRenderThreaded, possibly away from the caller's thread. OnRenderThreaded
 * rebuilds the grid simplifier when the grid is marked dirty, then draws through the coverage
 * renderer chosen by RenderMode. Several members are synchronized on the layer instance so that
 * state changes and rendering do not interleave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using ObraZo.Utils.ComponentModel;
using GeoAPI.CoordinateSystems.Transformations;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Geometries;
using log4net;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.CoordinateSystems.Transformations;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    public class PointCloudLayer : VectorLayer
    {
        /// <summary>
        /// Selects which coverage renderer the RenderMode setter builds: Point uses a vertex point
        /// renderer, and the two number modes use a vertex label renderer, colored or not.
        /// </summary>
        public enum RenderModeSamples
        {
          Point,
          ColoredNumbers,
          MonoNumbers
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(PointCloudLayer));

        /// <summary>
        /// Copy of the data source features cast to IPointValue, replaced as a whole on each data
        /// source set or features change; an empty list after DataSource is set to null.
        /// </summary>
        private IList<IPointValue> samples;
        private RenderableGridSimplifier gridSimplifier;
        private readonly CoordinateTransformationCache transformationCache;
        /// <summary>
        /// Cached extent; null means it is taken from the base layer on the next read.
        /// </summary>
        private IEnvelope envelope;
        /// <summary>
        /// Null marks the value range as stale, so the next MinDataValue or MaxDataValue read
        /// recomputes it.
        /// </summary>
        private double? minValue, maxValue;
        private IGridCoverageRenderer samplesRenderer;
        private RenderModeSamples renderMode;
        /// <summary>
        /// Starts as OpenGL to match the Hardware default of renderTechnology.
        /// </summary>
        private IPrimitivesRenderer renderer = new OpenGLTaoRenderer();
        /// <summary>
        /// Set whenever the samples or the transformation change, and cleared by OnRenderThreaded
        /// once it has rebuilt the simplifier.
        /// </summary>
        private bool renderableGridDirty;
        private PrimitivesRenderer renderTechnology = PrimitivesRenderer.Hardware;
        /// <summary>
        /// Created on the first OnRender call.
        /// </summary>
        private AsyncOffscreenRenderer asyncRenderer;
        private bool renderAsynchronous = true;

        public PointCloudLayer()
        {
            transformationCache = new CoordinateTransformationCache();
            // Going through the property setter builds samplesRenderer, so it is set before any
            // render.
            RenderMode = RenderModeSamples.Point;
            renderableGridDirty = true;
        }

        public override IEnvelope Envelope
        {
            // The first read computes and caches the extent; later reads reuse it until something
            // sets it back to null.
            get { return envelope ?? GetEnvelope(); }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private IEnvelope GetEnvelope()
        {
            return envelope = base.Envelope;
        }

        public override IFeatureProvider DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                if (value == null)
                {
                    base.DataSource = null;
                    samples = new List<IPointValue>();
                    minValue = maxValue = null;
                    envelope = null; // invalidate envelope
                }
                else
                {
                    // A source whose features are not IPointValue is rejected by clearing the base
                    // source and returning early, so samples, the range, the envelope and the
                    // dirty flag keep their earlier state.
                    if (!typeof(IPointValue).IsAssignableFrom(value.FeatureType))
                    {
                        base.DataSource = null;
                        return;
                    }

                    base.DataSource = value;

                    // The base setter may not keep the value, so the source is read back before it
                    // is used.
                    if (base.DataSource != null)
                    {
                        // Removing the handler before adding it means setting the same source
                        // twice leaves a single subscription.
                        base.DataSource.FeaturesChanged -= DataSourceOnFeaturesChanged;
                        samples = base.DataSource.Features.Cast<IPointValue>().ToList();
                        minValue = maxValue = null;
                        envelope = null; // invalidate envelope
                        base.DataSource.FeaturesChanged += DataSourceOnFeaturesChanged;
                    }

                    renderableGridDirty = true;
                }
            }
        }

        /// <summary>
        /// Synchronized with OnRenderThreaded, so samples are not swapped out halfway through a
        /// draw.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void DataSourceOnFeaturesChanged(object sender, EventArgs eventArgs)
        {
            samples = DataSource.Features.Cast<IPointValue>().ToList();
            renderableGridDirty = true;
            envelope = null; // invalidate envelope
            // Unlike the DataSource setter, which only clears the range, this recomputes it at
            // once.
            UpdateMinMaxValues();
        }

        public override double MinDataValue
        {
            get
            {
                if (!minValue.HasValue)
                {
                    UpdateMinMaxValues();
                }
                return minValue.Value;
            }
        }

        public override double MaxDataValue
        {
            get
            {
                if (!maxValue.HasValue)
                {
                    UpdateMinMaxValues();
                }
                return maxValue.Value;
            }
        }

        private void UpdateMinMaxValues()
        {
            double min, max;
            UpdateMinMax(out min, out max);
            maxValue = max;
            minValue = min;
        }

        /// <summary>
        /// One pass over samples; an empty list yields 0 and 0. Example: values 3, -1 and 7 give
        /// min -1 and max 7.
        /// </summary>
        private void UpdateMinMax(out double min, out double max)
        {
            if (samples.Count == 0)
            {
                min = 0;
                max = 0;
                return;
            }

            min = samples[0].Value;
            max = samples[0].Value;
            foreach (IPointValue pointValue in samples)
            {
                min = Math.Min(min, pointValue.Value);
                max = Math.Max(max, pointValue.Value);
            }
        }

        public override void OnRender(Graphics g, IMap map)
        {
            if (asyncRenderer == null)
            {
                asyncRenderer = new AsyncOffscreenRenderer(this);
            }

            asyncRenderer.OnRender(g, map, OnRenderThreaded, RenderAsynchronous);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnRenderThreaded(Graphics g, IMap map)
        {
            // Runs once after each change that marks the grid dirty, so the simplifier is rebuilt
            // against the current projection.
            if (renderableGridDirty)
            {
                gridSimplifier = new RenderableGridSimplifier(transformationCache.PerformProjection);

                // This only ever switches optimization on: with 19999 samples it stays off, with
                // 20000 it turns on, and once it is on it is never switched back off here.
                if (!OptimizeRendering)
                {
                    // set optimize rendering to true when we are dealing with a lot of data.
                    OptimizeRendering = samples.Count >= 20000;
                }

                renderableGridDirty = false;
            }

            try
            {
                // The world rectangle's origin is the bottom-left corner (top minus height), and
                // map.Zoom is passed as its width.
                renderer.BeginDraw(g, map.Size, new RectangleF((float)map.WorldLeft, (float)(map.WorldTop - map.WorldHeight), (float)map.Zoom, (float)map.WorldHeight));
                    OnRenderCore();
                renderer.EndDraw();
            }
            catch (InvalidOperationException e)
            {
                // Only the OpenGL renderer gets a fallback; an exception from any other renderer
                // propagates.
                if (!(renderer is OpenGLTaoRenderer))
                {
                    // if software rendering fails we can do nothing
                    throw;
                }
                
                // Assigning RenderTechnology disposes the OpenGL renderer and creates a GDI one;
                // RenderRequired asks for a fresh draw with it, since this frame was not drawn.
                RenderTechnology = PrimitivesRenderer.Software;
                log.ErrorFormat("Hardware (OpenGL) rendering failed, falling back to software rendering: {0}", e.Message);
                RenderRequired = true;
            }
        }

        [PropertyGridAttribute]
        public bool RenderAsynchronous
        {
            get
            {
                return renderAsynchronous;
            }
            set
            {
                renderAsynchronous = value;
                
                // retrigger the render-technology creation as we currently do not check whether the
                // technology actually changed
                RenderTechnology = RenderTechnology;
            }
        }

        [PropertyGridAttribute]
        public RenderModeSamples RenderMode
        {
            get { return renderMode; }
            set
            {
                // A new coverage renderer is created on every assignment, even when the mode does
                // not change.
                renderMode = value;

                switch (renderMode)
                {
                    case RenderModeSamples.Point:
                        samplesRenderer = new GridVertexPointCoverageRenderer(6f);
                        break;
                    case RenderModeSamples.ColoredNumbers:
                        samplesRenderer = new GridLabelCoverageRenderer(GridElementType.Vertices, true);
                        break;
                    case RenderModeSamples.MonoNumbers:
                        samplesRenderer = new GridLabelCoverageRenderer(GridElementType.Vertices, false);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }

                RenderRequired = true;
            }
        }

        /// <summary>
        /// Builds a value list and a vertex grid from the same samples; when optimizing, the
        /// simplifier returns a reduced grid and replaces values through ref, so values and
        /// vertices stay aligned index by index.
        /// </summary>
        private void OnRenderCore()
        {
            // render
            IList<double> values = new ValuesSelector(samples);

            var simplifiedGrid = new SamplesRenderableGrid(samples);

            // gridSimplifier is always set here, because the dirty flag starts true and
            // OnRenderThreaded rebuilds it before calling this method.
            IRenderableGrid grid = OptimizeRendering
                                       ? gridSimplifier.GetQuadTreeOptimizedGrid(this, simplifiedGrid, GridElementType.Vertices, 6, ref values)
                                       : simplifiedGrid;

            samplesRenderer.Render(renderer, grid, transformationCache.PerformProjection, Theme, values, Style);
        }

        [PropertyGridAttribute]
        public PrimitivesRenderer RenderTechnology
        {
            get
            {
                return renderTechnology;
            }
            // Synchronized so that the renderer is not replaced while OnRenderThreaded is drawing
            // with it.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // dispose can do OpenGL operations and needs to be run on the UI thread
                if (renderer != null)
                {
                    renderer.Dispose();
                }

                // Software wraps the GDI renderer in a world-to-screen wrapper, while the OpenGL
                // renderer receives the world rectangle directly in BeginDraw.
                renderTechnology = value;
                switch (value)
                {
                    case PrimitivesRenderer.Software:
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

        [PropertyGridAttribute]
        public bool OptimizeRendering { get; set; }

        public override ICoordinateTransformation CoordinateTransformation
        {
            get { return base.CoordinateTransformation; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                base.CoordinateTransformation = value;

                // The transformation cache supplies the projection to both the simplifier and the
                // coverage renderer, so it is updated here and the grid is marked dirty for a
                // rebuild on the next render.
                transformationCache.SetTransformation(value);
                renderableGridDirty = true;
                envelope = null; // invalidate envelope

                RenderRequired = true;
            }
        }

        #region nested types

        /// <summary>
        /// Exposes the samples only as vertices: NumEdges and NumCells are never set and so stay 0,
        /// and the topology queries throw NotSupportedException, which limits it to vertex-based
        /// renderers.
        /// </summary>
        private class SamplesRenderableGrid : IRenderableGrid
        {
            private readonly IList<ICoordinate> coordinates;

            public SamplesRenderableGrid(IList<IPointValue> samples)
            {
                coordinates = new CoordinateSelector(samples);
            }

            public IList<ICoordinate> Vertices
            {
                get { return coordinates; }
            }

            #region IRenderableGrid Members

            public int NumEdges { get; private set; }
            public bool IsEdgeBlocked(int edgeIndex)
            {
                return false;
            }

            public int NumCells { get; private set; }

            public int GetVertexFromIndexForEdge(int edgeIndex)
            {
                throw new NotSupportedException();
            }

            public int GetVertexToIndexForEdge(int edgeIndex)
            {
                throw new NotSupportedException();
            }

            public ICoordinate GetCellCenter(int cellIndex)
            {
                throw new NotSupportedException();
            }

            public IList<int> GetCellIndicesForVertex(int vertexIndex)
            {
                throw new NotSupportedException();
            }

            public IList<int> GetVertexIndicesForCell(int cellIndex)
            {
                throw new NotSupportedException();
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Nulling each renderer after disposal means a second Dispose call skips it instead of
        /// disposing it again.
        /// </summary>
        public override void Dispose(bool disposeDataSource)
        {
            if (asyncRenderer != null)
            {
                asyncRenderer.Dispose();
                asyncRenderer = null;
            }

            if(renderer != null)
            {
                renderer.Dispose();
                renderer = null;
            }

            base.Dispose(disposeDataSource);
        }
    }
}
