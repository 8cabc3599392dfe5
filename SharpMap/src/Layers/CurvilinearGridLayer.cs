using System.ComponentModel;
using System.Drawing;
using GeoAPI.Extensions.Coverages;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    /// <summary>
    /// Layer that draws the edges of a curvilinear grid. The renderable grid is built lazily and is
    /// dropped when the coverage's editing state or coordinate system changes.
    /// </summary>
    public class CurvilinearGridLayer : GridBaseLayer
    {
        private CurvilinearRenderableGrid renderableGrid;
        IDiscreteGridPointCoverage curviLinearGrid;
        public IDiscreteGridPointCoverage CurviLinearGrid
        {
            get
            {
                return curviLinearGrid;
            }
            // Unsubscribe from the previous coverage before swapping, so a replaced coverage no
            // longer triggers renders on this layer.
            set
            {
                if (curviLinearGrid != null)
                {
                    curviLinearGrid.PropertyChanged -= CurvilinearGridLayerPropertyChanged;
                    curviLinearGrid.ValuesChanged -= CurviLinearGridOnValuesChanged;
                }

                curviLinearGrid = value;
                renderableGrid = null;
                envelope = null;

                if (curviLinearGrid != null)
                {
                    curviLinearGrid.PropertyChanged += CurvilinearGridLayerPropertyChanged;
                    curviLinearGrid.ValuesChanged += CurviLinearGridOnValuesChanged;
                }
            }
        }

        private void CurviLinearGridOnValuesChanged(object sender, ObraZo.Functions.FunctionValuesChangingEventArgs args)
        {
            //force a re-evaluation of grid
            RenderRequired = true;
        }

        /// <summary>
        /// Detach the handlers before base disposal so the coverage stops calling back into this
        /// layer.
        /// </summary>
        public override void Dispose(bool disposeDataSource)
        {
            if(curviLinearGrid!=null)
            {
                curviLinearGrid.PropertyChanged -= CurvilinearGridLayerPropertyChanged;
                curviLinearGrid.ValuesChanged -= CurviLinearGridOnValuesChanged;   
            }
            base.Dispose(disposeDataSource);
        }

        protected override IRenderableGrid GetRenderableGrid()
        {
            // Built once from the coverage and cached. Assigning a new coverage or the
            // IsEditing/CoordinateSystem handler below clears this cache.
            return renderableGrid ?? (renderableGrid = new CurvilinearRenderableGrid(CurviLinearGrid));
        }

        protected override void OnRenderCore(Graphics g)
        {
            //grid is eager based on data (if we exclude nans) polygon cell denisty (indices)is controlled by the actual data
            //when we zoom in we should support more extensive grid lines (not just edges)

            //base class will filter all grid lines for us that are not visible on screen
            var curvilinearGridInView = GetQuadTreeOptimizedGrid(GetRenderableGrid(), GridElementType.Edges, -1);

            //curvilinear and unstructured renderer are same for edges renderer as they operate on the grid interface + projection filter
            var gridEdgeRenderer = new GridEdgeRenderer();

            gridEdgeRenderer.Render(renderer, curvilinearGridInView, PerformProjection);
        }

        private void CurvilinearGridLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made during editing are ignored. Only an IsEditing change that arrives after
            // editing has ended gets past this check.
            if (curviLinearGrid.IsEditing) return;

            if (e.PropertyName == "IsEditing" || e.PropertyName == "CoordinateSystem")
            {
                //force the grid layer to refresh otherwise the will not be a row in de grid datatable
                //update the renderable grid so it will show the grid parameters
                renderableGrid = null;
                // Clear the cached envelope together with the grid so neither keeps the old
                // coordinates.
                envelope = null;
            }
        }
    }
}
