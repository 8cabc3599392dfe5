/*
 * Shades cells with color blends that are built from per-vertex averages of the cell values. It
 * first works out a value for each vertex. Then it fills each cell as a gradient polygon whose
 * corners take the theme colors of those vertex values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GeoAPI.Geometries;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering
{
    public class GridCellSmoothCoverageRenderer : IGridCoverageRenderer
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
                // Returns false, so the cell values are not reduced along with the grid cells. The
                // vertex averages below index values by cell, so they need all the cells' values.
                return false;
            }
        }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate, ICoordinate> projection, ITheme theme, 
            IList<double> values, VectorStyle style)
        {
            double[] vertexValues = new double[grid.Vertices.Count];
            for (int vertexIndex = 0; vertexIndex < grid.Vertices.Count; vertexIndex++)
            {
                // A vertex takes the mean of the values of the cells that touch it, or 0 if no
                // cell touches it. Example: a vertex shared by cells with the values 2 and 4 gets
                // 3.
                vertexValues[vertexIndex] = grid.GetCellIndicesForVertex(vertexIndex).Select((ci) => values[ci]).DefaultIfEmpty(0.0).Average();
            }

            for (int cellIndex = 0; cellIndex < grid.NumCells; cellIndex++)
            {
                // retrieve all geometry information and prepare a polygon transform
                List<PointF> points = new List<PointF>();
                List<Color> colors = new List<Color>();
                foreach (int vertexIndex in grid.GetVertexIndicesForCell(cellIndex))
                {
                    ICoordinate projectedCoordinate = projection(grid.Vertices[vertexIndex]);
                    
                    points.Add(new PointF((float)projectedCoordinate.X, (float)projectedCoordinate.Y));
                    colors.Add(theme.GetFillColor(vertexValues[vertexIndex]));
                }

                // The color list and the point list have the same length and order, which
                // FillPolygon needs to pair each corner with its color.
                renderer.FillPolygon(points.ToArray(), colors.ToArray());
            }
        }
    }
}
