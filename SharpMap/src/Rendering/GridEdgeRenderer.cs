using System.Drawing;
using GeoAPI.Geometries;

namespace SharpMap.Rendering
{
    /// <summary>
    /// Draws grid edges as lines between their projected end vertices, all in GridColor. When
    /// GridEdgeRenderMode is EdgesWithBlockedFlowLinks, only edges that the grid reports as blocked
    /// are drawn.
    /// </summary>
    public class GridEdgeRenderer : IGridRenderer
    {
        private static readonly Color DefaultGridColor = Color.FromArgb(128, Color.DimGray);

        public GridEdgeRenderer()
            : this(DefaultGridColor)
        { }
        public GridEdgeRenderer(Color gridColor)
        {
            this.GridColor = gridColor;
            // A new renderer draws lines one unit wide until RenderSize is changed.
            this.RenderSize = 1;
        }

        public Color GridColor
        {
            get;
            set;
        }

        public int RenderSize
        {
            get;
            set;
        }

        public GridEdgeRenderMode GridEdgeRenderMode { get; set; }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate, ICoordinate> projection)
        {
            var vertices = grid.Vertices;
            // The color is set once before the loop, because every edge uses the same pen.
            renderer.SetDrawColor(GridColor);
            for (int edgeIndex = 0; edgeIndex < grid.NumEdges; edgeIndex++)
            {
                if (GridEdgeRenderMode == GridEdgeRenderMode.EdgesWithBlockedFlowLinks && !grid.IsEdgeBlocked(edgeIndex))
                {
                    continue;
                }

                var fromIndex = grid.GetVertexFromIndexForEdge(edgeIndex);
                var toIndex = grid.GetVertexToIndexForEdge(edgeIndex);
                
                ICoordinate fromCoord = projection(vertices[fromIndex]);
                ICoordinate toCoord = projection(vertices[toIndex]);

                // RenderSize is passed as the line width. How it affects the stroke depends on the
                // IPrimitivesRenderer in use.
                renderer.DrawLine((float)fromCoord.X, (float)fromCoord.Y,
                                  (float)toCoord.X, (float)toCoord.Y,
                                  this.RenderSize);
            }
        }
    }
}
