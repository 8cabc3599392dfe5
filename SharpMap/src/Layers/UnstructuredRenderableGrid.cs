/*
 * Answers renderer queries about vertices, cells and edges by reading straight through to the
 * wrapped grid's Vertices, Cells and Edges lists. Nothing is cached beyond the grid reference, so
 * each answer reflects the grid's current contents.
 */
using System.Collections.Generic;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Grids;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    /// <summary>
    /// Adapts an unstructured grid to the IRenderableGrid interface.
    /// </summary>
    public class UnstructuredRenderableGrid : IRenderableGrid
    {
        private readonly NetTopologySuite.Extensions.Grids.UnstructuredGrid realGrid;

        public UnstructuredRenderableGrid(UnstructuredGrid realGrid)
        {
            this.realGrid = realGrid;
        }

        public IList<ICoordinate> Vertices
        {
            get { return realGrid.Vertices; }
        }
        
        public IList<int> GetCellIndicesForVertex(int vertexIndex)
        {
            IList<int> list;
            // A vertex with no entry in the vertex-to-cell map yields a new empty list rather than
            // null, so callers can iterate over the result without a null check.
            if(!realGrid.VertexToCellIndices.TryGetValue(vertexIndex, out list))
                list = new List<int>();
            return list;
        }

        public bool IsEdgeBlocked(int edgeIndex)
        {
            Edge edge = realGrid.Edges[edgeIndex];
            // An edge counts as blocked exactly when the grid finds no flow link for it; any edge
            // that has a flow link is open.
            return realGrid.GetFlowLinkByEdge(edge)==null;
        }

        public int NumCells
        {
            get { return realGrid.Cells.Count; }
        }

        public ICoordinate GetCellCenter(int cellIndex)
        {
            return realGrid.Cells[cellIndex].Center;
        }

        public IList<int> GetVertexIndicesForCell(int cellIndex)
        {
            return realGrid.Cells[cellIndex].VertexIndices;
        }

        public int NumEdges
        {
            get { return realGrid.Edges.Count; }
        }

        public int GetVertexFromIndexForEdge(int edgeIndex)
        {
            return realGrid.Edges[edgeIndex].VertexFromIndex;
        }

        public int GetVertexToIndexForEdge(int edgeIndex)
        {
            return realGrid.Edges[edgeIndex].VertexToIndex;
        }
    }
}
