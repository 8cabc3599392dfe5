/*
 * Reduces an unstructured grid to the vertices, edges or cells whose screen-space boxes a
 * FuzzyQuadTree returns for the current map view. Each element's box comes from projecting its
 * vertices with the supplied projection delegate. The tree is built lazily on the first query and
 * kept across calls while the element type stays the same; a change of type drops it. Callers may
 * pass a values list, which is filtered in step with the chosen indices. The result is either a
 * SimplifiedRenderableGrid or a plain index list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Utils.Collections;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Grids;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using SharpMap.Api;
using SharpMap.Api.Layers;
using SharpMap.Utilities;

namespace SharpMap.Rendering
{
    public class RenderableGridSimplifier
    {
        /// <summary>
        /// Built once from the items of the first call and reused afterwards; it is set to null
        /// only when the requested element type changes.
        /// </summary>
        private FuzzyQuadTree quadTree;
        private GridElementType lastElementType;
        /// <summary>
        /// Maps a grid coordinate to the space the layer and map envelopes are in; every bounding
        /// box is computed from projected coordinates.
        /// </summary>
        private readonly Func<ICoordinate, ICoordinate> PerformProjection;
        private int fixedElementSize;

        public RenderableGridSimplifier(Func<ICoordinate, ICoordinate> performProjection)
        {
            PerformProjection = performProjection;
        }

        private IMap Map { get; set; }
        private IEnvelope Envelope { get; set; }

        /// <summary>
        /// Returns the full grid untouched for element type None or a layer without envelope;
        /// otherwise it wraps the grid so that only the selected elements of that type stay
        /// visible, and it replaces values with the matching subset.
        /// </summary>
        public IRenderableGrid GetQuadTreeOptimizedGrid(ILayer layer, IRenderableGrid renderableGrid, GridElementType elementType, int fixedElementSize, ref IList<double> values)
        {
            if (elementType == GridElementType.None)
            {
                return renderableGrid;
            }

            Map = layer.Map;
            Envelope = layer.Envelope;
            if (Envelope == null)
            {
                return renderableGrid;
            }

            // A tree built for vertices holds vertex boxes and would return vertex indices, so it
            // cannot serve edges or cells.
            if (quadTree != null && lastElementType != elementType)
            {
                quadTree = null; // force estabilishing quad tree
            }
            this.lastElementType = elementType;
            // Stored before reduction because ReduceElementsToRender reads it for both building
            // and reusing the tree.
            this.fixedElementSize = fixedElementSize;

            switch (elementType)
            {
                case GridElementType.Vertices:
                    var vertexIndices = ReduceElementsAndValuesToRender(renderableGrid.Vertices, VertexToBoundingBox, ref values);
                    return new SimplifiedRenderableGrid(renderableGrid, null, vertexIndices, null);
                case GridElementType.Edges:
                    // Edges and cells have no item list of their own, so the items are their
                    // indices 0..Num-1 and the box function looks up each element by index.
                    var edges = Enumerable.Range(0, renderableGrid.NumEdges).ToChunkedArray(renderableGrid.NumEdges);
                    var edgeIndices = ReduceElementsAndValuesToRender(edges, i => EdgeToBoundingBox(renderableGrid, i), ref values);
                    return new SimplifiedRenderableGrid(renderableGrid, edgeIndices, null, null);
                case GridElementType.Cells:
                    var cells = Enumerable.Range(0, renderableGrid.NumCells).ToChunkedArray(renderableGrid.NumCells);
                    var cellIndices = ReduceElementsAndValuesToRender(cells, i => CellToBoundingBox(renderableGrid, i), ref values);
                    return new SimplifiedRenderableGrid(renderableGrid, null, null, cellIndices);
                default:
                    throw new ArgumentOutOfRangeException("elementType");
            }
        }

        /// <summary>
        /// Find elements of a grid that should be rendered, using a quad tree on the items (one item has one boundingbox).
        /// For example for a flow link, the item is the flow link and the boundingbox surrounds the complete flow link,
        /// including its cell centers and edge.
        /// </summary>
        /// <param name="items">Elements to be rendered</param>
        /// <param name="itemToBoundingBox">Func to get a boundingbox which will be used for the quad tree (item used for
        /// quad-tree)</param>
        /// <returns>Indices of elements to render, note that there may be items returned which do not intersect with the
        /// view (false positives)</returns>
        private IList<int> ReduceElementsToRender<T>(IList<T> items, Func<T, RectangleF> itemToBoundingBox)
        {
            // The tree covers the layer envelope, not the map view, so one tree can serve later
            // pans and zooms inside the layer.
            if (quadTree == null)
            {
                var boundingBox = new RectangleF((float) Envelope.MinX, (float) Envelope.MinY, (float) Envelope.Width,
                    (float) Envelope.Height);
                quadTree = FuzzyQuadTree.Create(boundingBox, items, itemToBoundingBox, fixedElementSize, true);
            }
            else
            {
                // On reuse only the element size is refreshed; the items and the layer envelope
                // that built the tree stay as they were.
                quadTree.sizeOfElement = fixedElementSize;
            }
            var mapEnvelope = Map.Envelope;
            var mapBoundingBox = new RectangleF((float) mapEnvelope.MinX, (float) mapEnvelope.MinY,
                (float) mapEnvelope.Width, (float) mapEnvelope.Height);

            // The current map view is the query window; the returned indices refer to positions in
            // the items the tree was built from.
            return quadTree.GetIndices(ref mapBoundingBox);
        }

        /// <summary>
        /// Public entry for callers with their own item list; a layer without envelope yields an
        /// empty list, so nothing is drawn and valuesOnItems stays unchanged.
        /// </summary>
        public IList<int> ReduceElementsAndValuesToRender<T>(ILayer layer, IList<T> items, Func<T, RectangleF> itemToBoundingBox, ref IList<double> valuesOnItems)
        {
            Map = layer.Map;
            Envelope = layer.Envelope;
            if (Envelope == null)
            {
                return new List<int>();
            }
            return ReduceElementsAndValuesToRender(items, itemToBoundingBox, ref valuesOnItems);
        }

        private IList<int> ReduceElementsAndValuesToRender<T>(IList<T> items, Func<T, RectangleF> itemToBoundingBox, ref IList<double> valuesOnItems)
        {
            var elementIndices = ReduceElementsToRender(items, itemToBoundingBox);

            // A null values list is allowed and passes through as null.
            if(valuesOnItems!=null)
            {
                // Values must line up one to one with items, since each chosen index is used to
                // look up a value.
                if (valuesOnItems.Count != items.Count)
                {
                    throw new ArgumentException("You're doing something wrong: number of items to be reduced does not match values array; don't pass it if it's for another element type");
                }

                // set values in same order as new indices
                var newValuesOnItems = new double[elementIndices.Count];
                // Example: indices [1, 3] on values [a, b, c, d, e] give [b, d], so value i
                // belongs to the i-th returned element.
                for (var i = 0; i < elementIndices.Count; i++)
                {
                    newValuesOnItems[i] = valuesOnItems[elementIndices[i]];
                }
                valuesOnItems = newValuesOnItems;
            }
            return elementIndices;
        }

        /// <summary>
        /// The box spans both projected end points; a horizontal or vertical edge gives a box of
        /// zero height or width.
        /// </summary>
        private RectangleF EdgeToBoundingBox(IRenderableGrid grid, int edgeIndex)
        {
            var vertexFrom = grid.GetVertexFromIndexForEdge(edgeIndex);
            var vertexTo = grid.GetVertexToIndexForEdge(edgeIndex);
            var v1 = PerformProjection(grid.Vertices[vertexFrom]);
            var v2 = PerformProjection(grid.Vertices[vertexTo]);
            var minX = (float) Math.Min(v1.X, v2.X);
            var maxX = (float) Math.Max(v1.X, v2.X);
            var minY = (float) Math.Min(v1.Y, v2.Y);
            var maxY = (float) Math.Max(v1.Y, v2.Y);
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        private RectangleF CellToBoundingBox(IRenderableGrid grid, int cellIndex)
        {
            // The cell needs at least three vertex indices, because the third one is read.
            var vertexIndices = grid.GetVertexIndicesForCell(cellIndex);
            // use only the first and the third vertex
            var v1 = PerformProjection(grid.Vertices[vertexIndices[0]]);
            var v2 = PerformProjection(grid.Vertices[vertexIndices[2]]);
            var minX = (float) Math.Min(v1.X, v2.X);
            var maxX = (float) Math.Max(v1.X, v2.X);
            var minY = (float) Math.Min(v1.Y, v2.Y);
            var maxY = (float) Math.Max(v1.Y, v2.Y);
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        private RectangleF VertexToBoundingBox(ICoordinate vertex)
        {
            var v = PerformProjection(vertex);

            // A vertex is a zero-size box at its projected position.
            return new RectangleF((float)v.X, (float)v.Y, 0, 0);
        }
    }
}
