/*
 * Draws a coverage whose values belong to the grid's flow links, one value per link.
 * FlowLinkRenderMode picks the renderer object. At render time the values for the current time are
 * checked against the link count, thinned by GridSimplifier using each link's projected center,
 * and passed with the kept indices to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using SharpMap.Api;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    public class UnstructuredGridFlowLinkCoverageLayer : UnstructuredGridCoverageBaseLayer
    {
        private FlowLinkRenderMode flowLinkRenderMode;
        private IFlowLinkRenderer coverageRenderer;

        public UnstructuredGridFlowLinkCoverageLayer()
        {
            // Setting the mode through the property creates the default diamond renderer.
            FlowLinkRenderMode = FlowLinkRenderMode.Diamond;
        }

        [ObraZo.Utils.ComponentModel.PropertyGridAttribute]
        public FlowLinkRenderMode FlowLinkRenderMode
        {
            get { return flowLinkRenderMode; }
            set
            {
                flowLinkRenderMode = value;

                switch (flowLinkRenderMode)
                {
                    case FlowLinkRenderMode.Point:
                        coverageRenderer = new UnstructuredGridFlowLinkPointCoverageRenderer();
                        break;
                    case FlowLinkRenderMode.Diamond:
                        coverageRenderer = new UnstructuredGridFlowLinkDiamondCoverageRenderer();
                        break;
                    default:
                        // Modes other than Point and Diamond throw.
                        throw new ArgumentOutOfRangeException("value");
                }
                RenderRequired = true;
            }
        }

        protected override Type GetGeometryType()
        {
            return typeof(IPolygon);
        }

        /// <summary>
        /// Translates a FlowLink to a boundingbox (in a single point)
        /// </summary>
        /// <param name="flowLink"></param>
        /// <returns></returns>
        private RectangleF FlowLinkToBoundingBox(FlowLink flowLink)
        {
            var grid = coverage.Grid;
            // Each link is reduced to a zero-size rectangle at its projected center, so the
            // thinning treats links as points.
            var coordinate = PerformProjection(flowLink.GetCenter(grid.Vertices));

            return new RectangleF((float)coordinate.X, (float)coordinate.Y, 0, 0);
        }

        protected override void OnRenderCore(Graphics g)
        {
            IList<double> values = GetCurrentValues();

            // should we throw instead?
            if (values.Count == 0)
            {
                return;
            }

            // Values must line up one-to-one with links; a mismatch, such as 120 values for 118
            // links, throws instead of coloring the wrong links.
            if (values.Count != coverage.Grid.FlowLinks.Count)
            {
                throw new InvalidOperationException("Flow link count not equal to number of values");
            }

            // The simplifier returns the indices to draw and receives values by ref, so the list
            // it leaves there is the one passed to the renderer with those indices.
            var grid = coverage.Grid;
            
            // optimize number of arrows to display
            var renderIndices = GridSimplifier.ReduceElementsAndValuesToRender<FlowLink>(this, grid.FlowLinks, FlowLinkToBoundingBox, ref values);

            // render
            coverageRenderer.Render(renderer, PerformProjection, grid, Theme, values, renderIndices);
        }
    }
}
