/*
 * Supplies the shared base for layers drawn from an unstructured grid: each subclass provides the
 * grid through GetGrid, and that grid is both wrapped as a renderable grid for drawing and used as
 * the layer's coordinate system.
 */
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using SharpMap.Layers;
namespace SharpMap.Layers
{
    public abstract class UnstructuredBaseLayer : GridBaseLayer
    {
        protected abstract UnstructuredGrid GetGrid();

        protected override SharpMap.Rendering.IRenderableGrid GetRenderableGrid()
        {
            return new UnstructuredRenderableGrid(GetGrid());
        }

        /// <summary>
        /// Gets Geographical projection (coordinate system) 
        /// </summary>
        public override GeoAPI.CoordinateSystems.ICoordinateSystem CoordinateSystem
        {
            get
            {
                UnstructuredGrid grid = GetGrid();
                // A layer without a grid reports no coordinate system instead of failing.
                return grid != null ? grid.CoordinateSystem : null;
            }
        }
    }
}
