/*
 * Fills each grid cell with one flat color. For each cell the code projects the cell's vertices
 * into a polygon and sets the fill color from that cell's value in the theme. values is indexed by
 * cell, so it needs at least NumCells entries.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GeoAPI.Geometries;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering
{
    public class GridCellFlatCoverageRenderer : IGridCoverageRenderer
    {
        public GridElementType ElementTypeToReduceBeforeRendering
        {
            get
            {
                return GridElementType.Cells;
            }
        }

        /// <summary>
        /// These three properties return fixed settings. Callers read them to decide how the grid
        /// is reduced before Render.
        /// </summary>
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
                return true;
            }
        }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate, ICoordinate> projection, ITheme theme, 
            IList<double> values, VectorStyle style)
        {
            for (int cellIndex = 0; cellIndex < grid.NumCells; cellIndex++)
            {
                // retrieve all geometry information and prepare a polygon transform
                var points = new List<PointF>();
                // The vertices come in the order the grid returns them, and that order makes up
                // the polygon outline.
                foreach (int vertexIndex in grid.GetVertexIndicesForCell(cellIndex))
                {
                    ICoordinate projectedCoordinate = projection(grid.Vertices[vertexIndex]);
                    points.Add(new PointF((float)projectedCoordinate.X, (float)projectedCoordinate.Y));
                }

                renderer.SetFillColor(theme.GetFillColor(values[cellIndex]));
                renderer.FillPolygon(points.ToArray());
            }
        }
    }
}
