/*
 * Supplies the grid's vertices as the points of a vector coverage layer: the point count is the
 * vertex count, and point i is vertex i.
 */
namespace SharpMap.Layers
{
    internal class UnstructuredGridVertexvectorCoverageLayer : UnstructuredGridVectorCoverageLayerBase
    {
        protected override int GetPointCount(NetTopologySuite.Extensions.Grids.UnstructuredGrid grid)
        {
            return grid.Vertices.Count;
        }

        protected override GeoAPI.Geometries.ICoordinate GetPoint(NetTopologySuite.Extensions.Grids.UnstructuredGrid grid, int i)
        {
            return grid.Vertices[i];
        }
    }
}
