/*
 * Draws the bare geometry of an unstructured grid, without values, and finds the cell under a
 * point. Setting Grid rewires the coordinate system handler, clears the cached extent and sets
 * optimized rendering by grid size. Rendering passes a quadtree-reduced view of the grid's edges
 * to a replaceable grid renderer. GetFeatures maps a point in map space back to grid coordinates
 * and returns the cell that contains it as a feature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ObraZo.Utils.ComponentModel;
using ObraZo.Utils.Data;
using GeoAPI.CoordinateSystems;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Algorithm.Locate;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using SharpMap.Api;
using SharpMap.Api.Layers;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    public class UnstructuredGridLayer : UnstructuredBaseLayer

    {
        UnstructuredGrid grid;
        private IGridRenderer gridRenderer;

        [PropertyGrid]
        [DisplayName("Edge Count")]
        public int EdgeCount { get { return grid.Edges.Count; } }

        [PropertyGrid]
        [DisplayName("Vertex Count")]
        public int VertexCount { get { return grid.Vertices.Count; } }

        /// <summary>
        /// GridColor and RenderSize read and write the current renderer, so replacing the renderer
        /// also replaces the values they show.
        /// </summary>
        public IGridRenderer Renderer
        {
            get { return gridRenderer; }
            set { gridRenderer = value; }
        }

        [PropertyGrid]
        [DisplayName("Grid color")]
        public Color GridColor
        {
            get
            {
                return gridRenderer.GridColor;
            }
            set
            {
                gridRenderer.GridColor = value;
                RenderRequired = true;
            }
        }

        [PropertyGrid]
        [DisplayName("Render Size")]
        public int RenderSize
        {
            get { return gridRenderer.RenderSize; }
            // Unlike GridColor, changing the size does not request a redraw.
            set { gridRenderer.RenderSize = value; }
        }


        public UnstructuredGridLayer()
        {
            Name = "Unstructured grid";
            ShowInLegend = false;
            // The layer starts with an edge renderer, which GridColor and RenderSize rely on.
            gridRenderer = new GridEdgeRenderer(Color.Goldenrod);
        }

        protected override UnstructuredGrid GetGrid()
        {
            return grid;
        }

        /// <summary>
        /// Grid or null (reset layer)
        /// </summary>
        public virtual UnstructuredGrid Grid
        {
            get
            {
                return grid;
            }
            set
            {
                // Unhooking first means coordinate system changes on the old grid no longer reach
                // this layer.
                if(grid!=null)
                {
                    grid.CoordinateSystemChanged -= Grid_CoordinateSystemChanged;
                }

                grid = value;
               
                // clear cached extent
                envelope = null;
                if (grid!=null)
                {
                    // The threshold here is 20000 vertices, and unlike the coverage layer, the
                    // flag is also switched off for smaller grids.
                    OptimizeRendering = grid.Vertices.Count > 20000;

                    grid.CoordinateSystemChanged += Grid_CoordinateSystemChanged;
                }
            }
        }

        private void Grid_CoordinateSystemChanged(ICoordinateSystem coordinateSystem)
        {
            UpdateCoordinateTransformation();
        }


        public override object Clone()
        {
            // Assigning the grid on the clone hooks the clone's own handler and resets its extent.
            var clone = (UnstructuredGridLayer) base.Clone();
            
            // trigger auto-theme defaults
            clone.Grid = Grid;
            
            return clone;
        }

        protected override void OnRenderCore(Graphics g)
        {
            // Only edges are considered in the quadtree reduction, which matches the edge
            // renderer.
            IRenderableGrid grid = GetQuadTreeOptimizedGrid(GetRenderableGrid(), GridElementType.Edges);
            gridRenderer.Render(renderer, grid, PerformProjection);
        }

        public override IEnumerable<GeoAPI.Extensions.Feature.IFeature> GetFeatures(IGeometry geometry, bool useCustomRenderers = true)
        {
            if(grid == null)
                yield break;

            // Only points of the concrete point type are looked up; any other geometry yields
            // nothing.
            IPoint point = geometry as GisSharpBlog.NetTopologySuite.Geometries.Point;
            if (point == null)
                yield break;

            // The point is in map coordinates, and the inverse transform takes it back to the
            // grid's system; a failed transform yields no feature instead of an error.
            if (CoordinateTransformation != null)
            {
                try
                {
                    point = CoordinateSystems.Transformations.GeometryTransform.TransformPoint(point,
                                                                                               CoordinateTransformation.
                                                                                                   MathTransform.
                                                                                                   Inverse());
                }
                catch (Exception)
                {
                    yield break;
                }
            }

            // -1 means no cell contains the point.
            int cellIndex = grid.GetCellIndexForCoordinate(point.Coordinate);
            if (cellIndex == -1)
                yield break;
            
                    // The feature carries the cell index, the cell's outline as a polygon and the
                    // grid it came from.
                    Cell cell = grid.Cells[cellIndex];
                    yield return new UnstructuredGridCell()
                                     {
                                         CellIndex = cellIndex,
                                         Geometry = cell.ToPolygon(grid),
                                         UnstructuredGrid = grid
                                     };
        }
    }
}
