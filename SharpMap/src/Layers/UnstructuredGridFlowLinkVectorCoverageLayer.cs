/*
 * Places vector arrows at flow-link centers computed from the grid's vertices, so point i lines up
 * with value i of both components.
 */
using NetTopologySuite.Extensions.Grids;
using GeoAPI.Geometries;

namespace SharpMap.Layers
{
    class UnstructuredGridFlowLinkVectorCoverageLayer : UnstructuredGridVectorCoverageLayerBase
    {
        protected override int GetPointCount(UnstructuredGrid grid)
        {
            return grid.FlowLinks.Count;
        }

        protected override ICoordinate GetPoint(UnstructuredGrid grid, int i)
        {
            return grid.FlowLinks[i].GetCenter(grid.Vertices);
        }
    }
}
