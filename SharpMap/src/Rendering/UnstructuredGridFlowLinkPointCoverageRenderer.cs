/*
 * Draws one filled circle per selected flow link, at the transformed centre of the link and in the
 * theme colour for its value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using NetTopologySuite.Geometries;
using SharpMap.Api;

namespace SharpMap.Rendering
{
    public class UnstructuredGridFlowLinkPointCoverageRenderer : IFlowLinkRenderer
    {
        public void Render(IPrimitivesRenderer renderer, Func<ICoordinate, ICoordinate> coordinateTransformation,
            UnstructuredGrid grid, ITheme theme, IList<double> values, IList<int> flowLinksToRender)
        {
            for (var i = 0; i < flowLinksToRender.Count; i++)
            {
                var link = grid.FlowLinks[flowLinksToRender[i]];
                // GetCenter receives the grid vertices so that it can resolve the link's geometry.
                var center = coordinateTransformation(link.GetCenter(grid.Vertices));
                // As in the other flow link renderers, values[i] belongs to the i-th selected
                // link.
                renderer.SetFillColor(theme.GetFillColor(values[i]));
                // The size passed to FillCircle is fixed, so every link gets the same circle at
                // any zoom level.
                renderer.FillCircle(new PointF((float) center.X, (float) center.Y), 12);
            }
        }
    }
}
