/*
 * Presents a full renderable grid through index selectors, so that renderers see only a subset of
 * its edges, vertices or cells without any grid geometry being copied. Each selector maps a
 * position in the simplified grid to an index in the full grid. A null selector passes indices
 * through unchanged, and the counts then come from the full grid. Only the vertex subset is copied
 * into a list, so that Vertices can be indexed by simplified position.
 */
using System.Collections.Generic;
using ObraZo.Utils.Collections;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Grids;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System.Linq;

namespace SharpMap.Rendering
{
    /// <summary>
    /// Class that wraps a full renderable grid for rendering.
    /// No new instances of grid geometry are created as this impacts performance too much (therefore we can't use decorator pattern)
    /// Using it means that the grid for rendering is simplified (level of detail is chosen based on the amount of pixels on screen),
    /// so that drawing and picking become more efficient.
    /// </summary>
    public class SimplifiedRenderableGrid : IRenderableGrid
    {
        /// <summary>
        /// Every call is forwarded here after its index has been translated.
        /// </summary>
        private readonly IRenderableGrid fullGrid;
        private readonly IList<ICoordinate> customVertices;
        /// <summary>
        /// Entry i holds the full-grid index of simplified element i; for example, cellSelector [4,
        /// 9] makes NumCells 2 and maps cell 1 to full cell 9.
        /// </summary>
        private readonly IList<int> edgeSelector;
        private readonly IList<int> vertexSelector;
        private readonly IList<int> cellSelector;

        public IList<ICoordinate> Vertices
        {
            // With a vertex selector, index i gives full vertex vertexSelector[i]; without one,
            // full-grid indices apply.
            get { return customVertices ?? fullGrid.Vertices; }
        }

        public IList<int> GetCellIndicesForVertex(int vertexIndex)
        {
            if (vertexSelector != null)
            {
                vertexIndex = vertexSelector[vertexIndex];
            }
            // The returned cell indices are full-grid indices; they are not translated back.
            return fullGrid.GetCellIndicesForVertex(vertexIndex);
        }

        public bool IsEdgeBlocked(int edgeIndex)
        {
            if (edgeSelector != null)
            {
                edgeIndex = edgeSelector[edgeIndex];
            }
            return fullGrid.IsEdgeBlocked(edgeIndex);
        }

        public int NumCells
        {
            get
            {
                if (cellSelector == null)
                {
                    return fullGrid.NumCells;
                }
                return cellSelector.Count;
            }
        }

        public ICoordinate GetCellCenter(int cellIndex)
        {
            if (cellSelector != null)
            {
                cellIndex = cellSelector[cellIndex];
            }
            return fullGrid.GetCellCenter(cellIndex);
        }

        public IList<int> GetVertexIndicesForCell(int cellIndex)
        {
            if (cellSelector != null)
            {
                cellIndex = cellSelector[cellIndex];
            }
            // The returned vertex indices index the full grid's vertex list.
            return fullGrid.GetVertexIndicesForCell(cellIndex);
        }

        public int NumEdges
        {
            get
            {
                if (edgeSelector == null)
                {
                    return fullGrid.NumEdges;
                }
                return edgeSelector.Count;
            }
        }

        public int GetVertexFromIndexForEdge(int edgeIndex)
        {
            if (edgeSelector != null)
            {
                edgeIndex = edgeSelector[edgeIndex];
            }
            // The vertex index returned is a full-grid index, so it pairs with Vertices only when
            // no vertex selector is set.
            return fullGrid.GetVertexFromIndexForEdge(edgeIndex);
        }

        public int GetVertexToIndexForEdge(int edgeIndex)
        {
            if (edgeSelector != null)
            {
                edgeIndex = edgeSelector[edgeIndex];
            }
            return fullGrid.GetVertexToIndexForEdge(edgeIndex);
        }

        public SimplifiedRenderableGrid(IRenderableGrid fullGrid, IList<int> edgeSelector = null, IList<int> vertexSelector = null, IList<int> cellSelector = null)
        {
            this.fullGrid = fullGrid;
            this.edgeSelector = edgeSelector;
            this.vertexSelector = vertexSelector;
            if (vertexSelector != null)
            {
                // The selected coordinates are copied into a new list once at construction, so
                // every later Vertices read costs no lookup.
                customVertices = vertexSelector.Select(i => fullGrid.Vertices[i]).ToList();
            }
            this.cellSelector = cellSelector;
        }
    }
}
