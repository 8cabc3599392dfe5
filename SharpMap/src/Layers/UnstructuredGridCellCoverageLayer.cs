/*
 * Draws a coverage with one value per grid cell. Setting RenderMode swaps in the matching cell
 * renderer and requests a redraw, so the renderer tracks the mode. OnRenderCore reads the values
 * for the current time selection and hands them, with that renderer, to the base's RenderValues.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Rendering;
using SharpMap.Rendering.Thematics;
using SharpMap.Styles;

namespace SharpMap.Layers
{
    public class UnstructuredGridCellCoverageLayer : UnstructuredGridCoverageBaseLayer
    {
        private RenderModeCell renderMode;
        private IGridCoverageRenderer coverageRenderer;

        public UnstructuredGridCellCoverageLayer()
        {
            // Assigning through the property rather than the field is what creates the renderer;
            // otherwise coverageRenderer would still be null at the first render.
            RenderMode = RenderModeCell.Flat;
        }

        [ObraZo.Utils.ComponentModel.PropertyGridAttribute]
        public RenderModeCell RenderMode
        {
            get { return renderMode; }
            set
            {
                renderMode = value;

                switch (renderMode)
                {
                    case RenderModeCell.Point:
                        coverageRenderer = new GridCellPointCoverageRenderer();
                        break;
                    case RenderModeCell.Flat:
                        coverageRenderer = new GridCellFlatCoverageRenderer();
                        break;
                    case RenderModeCell.Smooth:
                        coverageRenderer = new GridCellSmoothCoverageRenderer();
                        break;
                    case RenderModeCell.ColoredNumbers:
                        // Both label modes use one renderer type; the flag picks colored numbers
                        // (true) or monochrome ones (false).
                        coverageRenderer = new GridLabelCoverageRenderer(GridElementType.Cells, true);
                        break;
                    case RenderModeCell.MonoNumbers:
                        coverageRenderer = new GridLabelCoverageRenderer(GridElementType.Cells, false);
                        break;
                    default:
                        // Any value outside the five listed modes throws.
                        throw new ArgumentOutOfRangeException("value");
                }
                RenderRequired = true;
            }
        }

        protected override Type GetGeometryType()
        {
            // Cells are areas, so the style of the generated theme is built for polygons.
            return typeof(IPolygon);
        }

        protected override void OnRenderCore(Graphics g)
        {
            // Only coverages with exactly one component are drawn; any other component count
            // throws here.
            if (coverage.Components.Count != 1)
            {
                throw new NotImplementedException();
            }

            IList<double> values = GetCurrentValues();
            // With no values, for example when there is no time step to read, nothing is drawn.
            if (values.Count == 0)
            {
                return;
            }

            RenderValues(coverageRenderer, values);
        }
    }
}
