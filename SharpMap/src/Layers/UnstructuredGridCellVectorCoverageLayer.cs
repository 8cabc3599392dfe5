/*
 * Places the vector layer's arrows at cell centers, one per cell, so point i lines up with value i
 * of both components.
 */
using NetTopologySuite.Extensions.Grids;
using GeoAPI.Geometries;

namespace SharpMap.Layers
{
    public class UnstructuredGridCellVectorCoverageLayer : UnstructuredGridVectorCoverageLayerBase
    {
        protected override int GetPointCount(UnstructuredGrid grid)
        {
            return grid.Cells.Count;
        }

        protected override ICoordinate GetPoint(UnstructuredGrid grid, int i)
        {
            return grid.Cells[i].Center;
        }
    }
}
