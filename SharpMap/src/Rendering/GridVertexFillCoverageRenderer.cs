/*
 * Fills each cell as a gradient polygon whose corner colors come directly from per-vertex values.
 * values is indexed by vertex number, so a vertex shared by several cells gets the same color in
 * each of them.
 */
using System.Collections.Generic;
using System.Drawing;
using GeoAPI.Geometries;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering
{
    public class GridVertexFillCoverageRenderer : IGridCoverageRenderer
    {
        public GridElementType ElementTypeToReduceBeforeRendering
        {
            get
            {
                return GridElementType.Cells;
            }
        }

        public int FixedPixelSizeOfElements
        {
            get
            {
                return -1;
            }
        }

        public bool ReduceValuesAsWell
        {
            get
            {
                // Returns false, so values stay indexed by vertex even when the cells are reduced.
                return false;
            }
        }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate, ICoordinate> projection
            , ITheme theme, IList<double> values, VectorStyle style)
        {
            for (int cellIndex = 0; cellIndex < grid.NumCells; cellIndex++)
            {
                var vertexIndices = grid.GetVertexIndicesForCell(cellIndex);

                var count = vertexIndices.Count;
                var points = new PointF[count];
                var colors = new Color[count];
                for (int cellVertexCounter = 0; cellVertexCounter < count; cellVertexCounter++)
                {
                    int vertexIndex = vertexIndices[cellVertexCounter];
                    ICoordinate projectedCoordinate = projection(grid.Vertices[vertexIndex]);
                    // The value is looked up by the grid vertex index, not by the position within
                    // the cell.
                    var newColor = theme.GetFillColor(values[vertexIndex]);

                    points[cellVertexCounter] = new PointF((float)projectedCoordinate.X, (float)projectedCoordinate.Y);
                    colors[cellVertexCounter] = newColor;
                }

                // Points and colors are filled at the same positions, so each corner is paired
                // with its own color in the gradient.
                renderer.FillPolygon(points, colors);
            }
        }
    }
}
