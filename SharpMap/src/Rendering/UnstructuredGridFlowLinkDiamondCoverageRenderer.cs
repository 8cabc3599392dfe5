/*
 * Fills one polygon per selected flow link, coloured by the theme from that link's value. A
 * boundary link gets a triangle from its cell centre to its edge; any other link gets a four-point
 * shape whose corners alternate between cell centres and edge ends. The corners are transformed
 * with the given delegate before the renderer draws them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using NetTopologySuite.Geometries;
using SharpMap.Api;

namespace SharpMap.Rendering
{
    public class UnstructuredGridFlowLinkDiamondCoverageRenderer : IFlowLinkRenderer
    {
        public void Render(IPrimitivesRenderer renderer, Func<ICoordinate, ICoordinate> coordinateTransformation,
            UnstructuredGrid grid, ITheme theme, IList<double> values, IList<int> flowLinksToRender)
        {
            for (var i = 0; i < flowLinksToRender.Count; i++)
            {
                var flowLink = grid.FlowLinks[flowLinksToRender[i]];
                // values is indexed by position in flowLinksToRender, not by link index, so it
                // must already be reduced to match the list.
                renderer.SetFillColor(theme.GetFillColor(values[i]));
                ICoordinate[] coordinates;
                // A boundary link uses only its to-cell, so no from-cell centre is read.
                if (flowLink.IsBoundaryLink)
                {
                    // triangle - from cell center to edge
                    var cellCenter = grid.Cells[flowLink.CellToIndex].Center;
                    var edgeFrom = grid.Vertices[flowLink.Edge.VertexFromIndex];
                    var edgeTo = grid.Vertices[flowLink.Edge.VertexToIndex];
                    coordinates = new[] {cellCenter, edgeFrom, edgeTo};
                }
                else
                {
                    // rectangle centerFrom - edgeFrom - centerTo - edgeTo
                    var cellFromCenter = grid.Cells[flowLink.CellFromIndex].Center;
                    var edgeFrom = grid.Vertices[flowLink.Edge.VertexFromIndex];
                    var cellToCenter = grid.Cells[flowLink.CellToIndex].Center;
                    var edgeTo = grid.Vertices[flowLink.Edge.VertexToIndex];
                    // Alternating centres and edge ends keeps the outline from crossing itself, so
                    // a diamond is drawn around the edge.
                    coordinates = new[] {cellFromCenter, edgeFrom, cellToCenter, edgeTo};
                }

                // Each corner is transformed and then narrowed to float for PointF.
                var polygon = coordinates.Select(coordinateTransformation).Select(c => new PointF((float) c.X, (float) c.Y)).ToArray();

                renderer.FillPolygon(polygon);
            }
        }
    }
}
