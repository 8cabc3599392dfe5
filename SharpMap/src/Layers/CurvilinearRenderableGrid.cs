/*
 * Turns a curvilinear grid coverage's two-dimensional X/Y arrays into flat lists of vertices,
 * edges and quad cells that a renderer can walk by index. The constructor first gives a sequential
 * index to each grid point whose X and Y are not both NaN, and writes -1 into an index map for the
 * rest. It then builds edges and cells from that map and finally inverts the cells into a
 * vertex-to-cells lookup. After construction the public members only read these lists.
 */
using System.Collections.Generic;
using System.Linq;
using ObraZo.Functions.Generic;
using ObraZo.Utils.Collections;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    public class CurvilinearRenderableGrid : IRenderableGrid
    {
        private readonly IDiscreteGridPointCoverage curviLinearGrid;
        private readonly IList<CurvilinearCell> cells = new List<CurvilinearCell>();
        private readonly IList<CurvilinearEdge> edges = new List<CurvilinearEdge>();
        private readonly List<ICoordinate> coordinates = new List<ICoordinate>();
        private readonly Dictionary<int, IList<int>> cellLookupByVertex = new Dictionary<int, IList<int>>();

        public int NumEdges
        {
            get
            {
                return edges.Count;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="grid">Grid to render</param>
        public CurvilinearRenderableGrid(IDiscreteGridPointCoverage grid)
        {
            // With a null grid all lists stay empty, so NumEdges and NumCells report zero and
            // GetCellIndicesForVertex returns an empty array.
            if (grid == null) return;
            curviLinearGrid = grid;
            var index = 0;
            var indexMap = new int[grid.Size1, grid.Size2];

            //prepare lookups
            for (int i = 0; i < curviLinearGrid.Size1; i++)
            {
                for (int j = 0; j < curviLinearGrid.Size2; j++)
                {
                    var x = curviLinearGrid.X.Values[i, j];
                    var y = curviLinearGrid.Y.Values[i, j];
                    // A point is skipped only when both X and Y are NaN; a point with a single NaN
                    // still becomes a vertex. Example for a 2x2 grid whose (0,1) is NaN/NaN,
                    // walked row by row: (0,0)→0, (0,1)→-1, (1,0)→1, (1,1)→2.
                    if (double.IsNaN(x) && double.IsNaN(y))
                    {
                        indexMap[i, j] = -1;
                        continue;
                    }
                    coordinates.Add(new Coordinate(x, y));
                    indexMap[i, j] = index++;
                }
            }
            BuildEdges(indexMap);
            BuildCells(indexMap);
            // Each cell's position in the cells list is recorded under every vertex it uses, so an
            // interior vertex shared by four quads maps to four cell indices.
            cells.ForEach((c, i) => c.VertexIndices.ForEach(vi =>
            {
                if (!cellLookupByVertex.ContainsKey(vi))
                {
                    cellLookupByVertex[vi] = new List<int>();
                }
                cellLookupByVertex[vi].Add(i);
            }));
        }

        private void BuildEdges(int[,] indexMap)
        {
            IMultiDimensionalArray<double> xValues = curviLinearGrid.X.Values;
            IMultiDimensionalArray<double> yValues = curviLinearGrid.Y.Values;
            
            for (int m = 0; m < curviLinearGrid.Size1; m++)
            {
                for (int n = 0; n < curviLinearGrid.Size2; n++)
                {
                    var x = xValues[m, n];
                    var y = yValues[m, n];
                    if (double.IsNaN(x) && double.IsNaN(y)){
                        continue;
                    }
                    // Each point links only forward, to (m+1,n) and (m,n+1), so every grid segment
                    // is added once; points in the last row or column have no forward neighbour on
                    // that axis.
                    if (m != curviLinearGrid.Size1 - 1)
                    {
                        var xNext = xValues[m + 1, n];
                        var yNext = yValues[m + 1, n];
                        if (!(double.IsNaN(xNext) && double.IsNaN(yNext)))
                        {
                            // Both ends passed the same both-NaN test the constructor used, so
                            // neither index taken from the map is -1.
                            edges.Add(new CurvilinearEdge(indexMap[m, n], indexMap[m + 1, n]));
                        }
                    }
                    if (n != curviLinearGrid.Size2 - 1)
                    {
                        var xNext = xValues[m, n + 1];
                        var yNext = yValues[m, n + 1];
                        if (!(double.IsNaN(xNext) && double.IsNaN(yNext)))
                        {
                            edges.Add(new CurvilinearEdge(indexMap[m, n], indexMap[m, n + 1]));
                        }
                    }
                }
            }
        }

        private void BuildCells(int[,] indexMap)
        {
            IMultiDimensionalArray<double> xValues = curviLinearGrid.X.Values;
            IMultiDimensionalArray<double> yValues = curviLinearGrid.Y.Values;
            //find gridLS.cells by taking all control points
            for (int m = 0; m < curviLinearGrid.Size1 - 1; m++)
            {
                // The loops stop one short on both axes so that m+1 and n+1 stay in range; each
                // (m,n) is the first corner of one candidate quad.
                for (int n = 0; n < curviLinearGrid.Size2 - 1; n++)
                {
                    //create cell from indices m,n,m+1,n+1
                    List<int> vertexIndices = new List<int>();
                    // A cell is created only when all four corners are present; one missing corner
                    // drops the whole quad, although the edges around it may still exist.
                    var x = xValues[m, n];
                    var y = yValues[m, n];
                    if (double.IsNaN(x) && double.IsNaN(y))
                    {
                        continue;
                    }

                    var xRight = xValues[m + 1, n];
                    var yRight = yValues[m + 1, n];
                    if (double.IsNaN(xRight) && double.IsNaN(yRight))
                    {
                        continue;
                    }

                    var xUp = xValues[m, n + 1];
                    var yUp = yValues[m, n + 1];
                    if (double.IsNaN(xUp) && double.IsNaN(yUp))
                    {
                        continue;
                    }

                    var xUpRight = xValues[m + 1, n + 1];
                    var yUpRight = yValues[m + 1, n + 1];
                    if (double.IsNaN(xUpRight) && double.IsNaN(yUpRight))
                    {
                        continue;
                    }

                    //it is a cell area, build it from the four indexes
                    vertexIndices.Add(indexMap[m, n]);
                    // Corners go (m,n), (m+1,n), (m+1,n+1), (m,n+1), walking round the quad rather
                    // than crossing it, so the list traces the polygon outline.
                    vertexIndices.Add(indexMap[m + 1, n]);
                    vertexIndices.Add(indexMap[m + 1, n + 1]);
                    vertexIndices.Add(indexMap[m, n + 1]);
                    //calculate the cell center

                    var coordinates = vertexIndices.Select(vi => this.coordinates[vi]).ToArray();
                    
                    // The centre is the plain average of the four corners, e.g. (0,0), (2,0),
                    // (2,2), (0,2) give (1,1).
                    var cellCenter = new Coordinate(coordinates.Sum(c => c.X) / coordinates.Length,
                                                         coordinates.Sum(c => c.Y) / coordinates.Length);
                    cells.Add(new CurvilinearCell(vertexIndices.ToArray(), cellCenter));
                }
            }
        }

        public IList<ICoordinate> Vertices
        {
            get
            {
                return coordinates;
            }
        }

        public int GetVertexFromIndexForEdge(int edgeIndex)
        {
            return edges[edgeIndex].VertexFromIndex;
        }

        public int GetVertexToIndexForEdge(int edgeIndex)
        {
            return edges[edgeIndex].VertexToIndex;
        }

        /// <summary>
        /// No edge of this grid is ever reported as blocked.
        /// </summary>
        public bool IsEdgeBlocked(int edgeIndex)
        {
            return false;
        }

        public int NumCells
        {
            get { return cells.Count; }
        }

        public ICoordinate GetCellCenter(int cellIndex)
        {
            return cells[cellIndex].CellCenter;
        }

        public IList<int> GetCellIndicesForVertex(int vertexIndex)
        {
            IList<int> cellIndices;
            // A vertex that belongs to no cell, such as a point whose neighbours are all missing,
            // yields an empty array instead of null.
            return (cellLookupByVertex.TryGetValue(vertexIndex, out cellIndices) ? cellIndices : null) ?? new int[0];
        }

        public IList<int> GetVertexIndicesForCell(int cellIndex)
        {
            return cells[cellIndex].VertexIndices;
        }
    }

    /// <summary>
    /// A single cell
    /// </summary>
    public class CurvilinearCell
    {
        /// <summary>
        /// List of four indices
        /// </summary>
        public readonly int[] VertexIndices;

        public readonly ICoordinate CellCenter;


        /// <param name="vertexIndices">Four indices of domain points defining the polygon</param>
        public CurvilinearCell(int[] vertexIndices, ICoordinate center)
        {
            VertexIndices = vertexIndices;
            CellCenter = center;
        }
    }

    /// <summary>
    /// An Edge
    /// </summary>
    public class CurvilinearEdge
    {
        public readonly int VertexFromIndex;

        public readonly int VertexToIndex;

        public CurvilinearEdge(int from, int to)
        {
            VertexFromIndex = from;
            VertexToIndex = to;
        }
    }
}
