/*
 * Links each input point to its direct neighbours in a Delaunay triangulation and uses those links
 * to interpolate a value at a point by inverse distance weighting. The constructor tags every site
 * with its list position in the Z ordinate, so each primary triangulation edge can be mapped back
 * to indices and recorded once for both endpoints, with its length. GetIdwInterpolatedValue looks
 * up a coordinate used as a key from the constructor's list and reads neighbour values from
 * allPointValues by those indices, so that list must follow the same order as the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GisSharpBlog.NetTopologySuite.Geometries;
using GisSharpBlog.NetTopologySuite.Triangulate;
using GisSharpBlog.NetTopologySuite.Triangulate.QuadEdge;
using GeoAPI.Geometries;
using SharpMap.Api;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// Neighbours relationship based on DelaunayTriangulation.
    /// </summary>
    public class NeighboursGraph
    {
        // Neighbour index and the distance
        private class NeighbourInfo
        {
            public NeighbourInfo(int index, double distanceToNeighbour)
            {
                Distance = distanceToNeighbour;
                Index = index;
            }

            public int Index { get; set; }
            public double Distance { get; set; }
        }

        // sorting of the neighbouring points is not important
        private readonly Dictionary<ICoordinate, IList<NeighbourInfo>> neighbourInfos;

        public NeighboursGraph(IList<ICoordinate> pts)
        {
            neighbourInfos = new Dictionary<ICoordinate, IList<NeighbourInfo>>();

            var dtb = new DelaunayTriangulationBuilder();
            // The original Z is replaced by the index; only X and Y reach the triangulation.
            dtb.SetSites(pts.Select<ICoordinate, ICoordinate>((p, i) => new Coordinate(p.X, p.Y, i)).ToList());

            // Go through the D-T 'quadedges' where primary connections are still represented and add bi-directional
            // connections
            foreach (var edge in dtb.GetSubdivision().GetPrimaryEdges(false))
            {
                // Casting Z back to int recovers the positions set in the constructor's Select.
                var o = (int)edge.Orig.Z;
                var d = (int)edge.Dest.Z;
                AddEdgeForCoordinate(edge, o, pts[o]);
                AddEdgeForCoordinate(edge, d, pts[d]);
            }
        }

        private void AddEdgeForCoordinate(QuadEdge edge, int vertexIndex, ICoordinate vertex)
        {
            IList<NeighbourInfo> neighboursList;
            if (!neighbourInfos.TryGetValue(vertex, out neighboursList))
            {
                neighboursList = new List<NeighbourInfo>();
                neighbourInfos.Add(vertex, neighboursList);
            }
            // An edge's direction does not depend on which endpoint is being processed, so the
            // neighbour is whichever end is not vertexIndex.
            var index = (int)edge.Orig.Z; // if orig is center vertex, we take dest
            if (index == vertexIndex)
            {
                index = (int)edge.Dest.Z;
            }
            
            // The stored distance is the edge length between the two points in the X-Y plane.
            neighboursList.Add(new NeighbourInfo(index, edge.Length));
        }

        /// <summary>
        /// Takes the neighbouring values, and interpolates them to compute a new value for coordinate x
        /// </summary>
        public double GetIdwInterpolatedValue(ICoordinate x, IList<double> allPointValues, double powerParam, double noDataValue)
        {
            IList<NeighbourInfo> neighbourIndices;
            // A coordinate that was not a constructor input, or that got no edge, has no
            // neighbours and yields noDataValue.
            if (!neighbourInfos.TryGetValue(x, out neighbourIndices))
            {
                return noDataValue;
            }
            var validValues = new List<double>();
            var validDistances = new List<double>();
            for (var i = 0; i < neighbourIndices.Count; i++)
            {
                var neighbourInfo = neighbourIndices[i];

                var neighbourPointValue = allPointValues[neighbourInfo.Index];
                // The NaN test is separate because NaN compares unequal to everything, including a
                // NaN noDataValue.
                if (!double.IsNaN(neighbourPointValue) && (neighbourPointValue != noDataValue))
                {
                    validValues.Add(neighbourPointValue);
                    validDistances.Add(neighbourInfo.Distance);
                }
            }
            return InverseDistanceWeighting(validValues.ToArray(), validDistances.ToArray(), powerParam, noDataValue);
        }

        private static double InverseDistanceWeighting(double[] values, double[] distances, double powerParam, double noDataValue)
        {
            // This happens when every neighbour value was NaN or noDataValue.
            if (values.Length == 0)
            {
                return noDataValue; // Can't interpolate if there are no values
            }
            if (distances.Length != values.Length)
            {
                throw new ArgumentException("Arrays should be same length");
            }
            var weights = new double[values.Length];
            for (var index = 0; index < values.Length; index++)
            {
                // Example with power 2: distances 1 and 2 give weights 1 and 0.25, summing to
                // 1.25.
                weights[index] = 1.0d / Math.Pow(distances[index], powerParam);
            }
            var weightSum = weights.Sum();

            // Each value is scaled by its normalised weight: for values 10 and 20 with the weights
            // above, 10·1/1.25 + 20·0.25/1.25 = 8 + 4 = 12.
            return values.Select((t, i) => weights[i] * t / weightSum).Sum();
        }
    }
}
