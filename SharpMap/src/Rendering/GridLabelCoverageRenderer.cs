/*
 * Writes each grid element's value as text at the element's projected position. Depending on the
 * type it was built with, the elements are vertices, edge midpoints or cell centres. Text is black
 * unless coloring is on, in which case each label takes its value's theme color. values is read by
 * the element's position, so it must be ordered like the list built by GetElementsCoordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering
{
    public class GridLabelCoverageRenderer : IGridCoverageRenderer
    {
        private readonly bool colored;
        /// <summary>
        /// Decides which elements get labels, and it is also reported as the element type to reduce
        /// before rendering.
        /// </summary>
        private readonly GridElementType typeToRenderFor;

        public GridLabelCoverageRenderer(GridElementType typeToRenderFor, bool colored)
        {
            this.colored = colored;
            this.typeToRenderFor = typeToRenderFor;
        }

        public GridElementType ElementTypeToReduceBeforeRendering
        {
            get
            {
                return typeToRenderFor;
            }
        }

        public int FixedPixelSizeOfElements
        {
            get
            {
                return 30;
            }
        }

        public bool ReduceValuesAsWell
        {
            get
            {
                return true;
            }
        }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate, ICoordinate> projection, 
            ITheme theme, IList<double> values, VectorStyle style)
        {
            if (!colored)
            {
                // Without coloring, the black fill is set once and is then used by every DrawText
                // call.
                renderer.SetFillColor(Color.Black);
            }

            var elementsCoordinates = GetElementsCoordinates(grid);

            for (var index = 0; index < elementsCoordinates.Count; index++)
            {
                var cellCenter = elementsCoordinates[index];               
                ICoordinate projectedCenter = projection(cellCenter);
                
                var value = values[index];
                if (colored)
                {
                    renderer.SetFillColor(theme.GetFillColor(value));
                }

                // N2 with the invariant culture gives two decimals and comma group separators. For
                // example, 1234.5 becomes "1,234.50" on any machine locale.
                renderer.DrawText(new PointF((float)projectedCenter.X, (float)projectedCenter.Y), value.ToString("N2", CultureInfo.InvariantCulture));
            }
        }

        private IList<ICoordinate> GetElementsCoordinates(IRenderableGrid grid)
        {
            switch(typeToRenderFor)
            {
                case(GridElementType.Vertices):
                    // Vertices are returned as the grid's own list, while edges and cells are new
                    // lists built in index order.
                    return grid.Vertices;
                
                case(GridElementType.Edges):
                    return Enumerable.Range(0, grid.NumEdges).Select((ei) => GetEdgeCenter(grid, ei)).ToList();

                case(GridElementType.Cells):
                    return Enumerable.Range(0, grid.NumCells).Select(grid.GetCellCenter).ToList();
            }

            // Any GridElementType value other than these three ends here with an exception.
            throw new ArgumentOutOfRangeException();
        }

        private static ICoordinate GetEdgeCenter(IRenderableGrid grid, int edgeIndex)
        {
            var fromIndex = grid.GetVertexFromIndexForEdge(edgeIndex);
            var toIndex = grid.GetVertexToIndexForEdge(edgeIndex);

            ICoordinate from = grid.Vertices[fromIndex];
            ICoordinate to = grid.Vertices[toIndex];

            // The label for an edge sits at the midpoint of its two end vertices, computed before
            // projection.
            return new Coordinate((from.X + to.X) / 2, (from.Y + to.Y) / 2);
        }
    }
}
