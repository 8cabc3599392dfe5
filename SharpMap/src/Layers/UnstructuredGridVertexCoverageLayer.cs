/*
 * Draws a coverage with values on grid vertices through a vertex renderer owned by the layer.
 * RenderMode reads and writes that renderer's mode and requests a redraw. Values for the current
 * time go, with the renderer's coverage renderer, to the base's RenderValues.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ObraZo.Functions;
using ObraZo.Utils.ComponentModel;
using GeoAPI.Geometries;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    public class UnstructuredGridVertexCoverageLayer : UnstructuredGridCoverageBaseLayer
    {
        private readonly GridVertexRenderer  gridVertexRenderer;
       
        public UnstructuredGridVertexCoverageLayer()
        {
            gridVertexRenderer = new GridVertexRenderer()
                                     {
                                         RenderModeVertex = RenderModeVertex.FillSmooth
                                     };
        }

        [PropertyGrid]
        public RenderModeVertex RenderMode
        {
            get { return gridVertexRenderer.RenderModeVertex; }
            set
            {
                gridVertexRenderer.RenderModeVertex = value;
                RenderRequired = true;
            }
        }

        protected override Type GetGeometryType()
        {
            // Vertices are points, so the style of the generated theme is built for points.
            return typeof (IPoint);
        }

        protected override void OnRenderCore(Graphics g)
        {
            IList<double> values = GetCurrentValues();

            // should we throw instead?
            if (values.Count == 0)
            {
                // Nothing is drawn when no values are available for the current selection.
                return;
            }

            RenderValues(gridVertexRenderer.CoverageRenderer, values);
        }
    }
}
