/*
 * Draws each grid cell as a filled circle at its projected centre, colored by that cell's value in
 * the theme. values is indexed by cell number.
 */
using System.Collections.Generic;
using System.Drawing;
using GeoAPI.Geometries;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering
{
    public class GridCellPointCoverageRenderer : IGridCoverageRenderer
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
            get { return 12; }
        }

        public bool ReduceValuesAsWell
        {
            get
            {
                return true;
            }
        }

        public void Render(IPrimitivesRenderer renderer, IRenderableGrid grid, System.Func<ICoordinate,ICoordinate> projection, ITheme theme, 
            IList<double> values, VectorStyle style)
        {
            for (int cellIndex = 0; cellIndex < grid.NumCells; cellIndex++)
            {
                ICoordinate projectedCenter = projection(grid.GetCellCenter(cellIndex));
                renderer.SetFillColor(theme.GetFillColor(values[cellIndex]));
                // FixedPixelSizeOfElements is also used as the circle diameter, so every dot is 12
                // pixels wide, whatever the zoom.
                renderer.FillCircle(new PointF((float)projectedCenter.X, (float)projectedCenter.Y), FixedPixelSizeOfElements);
            }
        }
    }
}
