using System;
using System.Collections.Generic;
using System.Linq;
using GeoAPI.CoordinateSystems;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Features;
using NetTopologySuite.Extensions.Grids;
using GisSharpBlog.NetTopologySuite.Geometries;
using SharpMap.Api;
using SharpMap.CoordinateSystems.Transformations;
using SharpMap.Utilities;

namespace SharpMap.SpatialOperations
{
    public class FeatureProviderMask
    {
        public FeatureProviderMask()
        {
            FilterInterior = true;
            Polygons = new List<Polygon>();
            Points = new List<Point>();
            RelativeSnappingDistance = 1e-5;
        }

        public IList<Polygon> Polygons { get; set; }

        public IList<Point> Points { get; set; }

        public bool FilterInterior { private get; set; }

        /// <summary>
        /// Snapping-error used to determine if a point is close to a polygon vertice or
        /// grid-point.
        /// </summary>
        public double RelativeSnappingDistance { get; set; }

        private bool EqualCoordinates(ICoordinate c1, ICoordinate c2)
        {
            var dxm = c1.X - c2.X;
            var dxp = c1.X + c2.X;
            var dym = c1.Y - c2.Y;
            var dyp = c1.Y + c2.Y;
            // Relative tolerance: the allowed squared distance scales with the squared magnitude
            // of the coordinate sum, so large coordinates get a proportionally larger tolerance.
            // Example: with the default 1e-5 and points near (100000, 0), the sum is about 200000
            // and points up to about 2 units apart count as equal. At the origin the tolerance is
            // zero, so only exact matches count there.
            return dxm*dxm + dym*dym <= RelativeSnappingDistance*RelativeSnappingDistance*(dxp*dxp + dyp*dyp);
        }

        /// <summary>
        /// Apply the mask to the raster cells. Not specified values will be set to null.
        /// </summary>
        public void ApplyToCoverage<T>(ICoverage coverage, Func<ICoordinate, /*old value*/T, /*new value*/T> innerValuesAction,
            Func<ICoordinate, /*old value*/T, /*new value*/T> outerValuesAction = null)
            where T : IConvertible
        {
            Func<ICoverage, int, ICoordinate> locationTransform;
            Func<ICoverage, int, T> getCoverageValue;
            Action<ICoverage, int, T> setCoverageValue;

            InitialiseAccessDelegates(coverage, out locationTransform, out getCoverageValue, out setCoverageValue);

            // A cell is inside the mask when it lies in a polygon or at a mask point. With polygons,
            // the polygon pass tests both, so each cell gets one of the two actions once; the point
            // pass runs only when there are no polygons.
            if (Polygons.Any())
            {
                ApplyPolygonMaskToCoverage(coverage, innerValuesAction, outerValuesAction, locationTransform,
                    getCoverageValue, setCoverageValue);
            }
            else if (Points.Any())
            {
                ApplyPointMaskToCoverage(coverage, innerValuesAction, outerValuesAction, locationTransform,
                    getCoverageValue, setCoverageValue);
            }
           
        }

        private void ApplyPointMaskToCoverage<T>(ICoverage coverage, Func<ICoordinate, T, T> innerValuesAction,
            Func<ICoordinate, T, T> outerValuesAction, Func<ICoverage, int, ICoordinate> locationTransform, 
            Func<ICoverage, int, T> getCoverageValue, Action<ICoverage, int, T> setCoverageValue) where T : IConvertible
        {
            IEnvelope totalMaskEnvelope = null;
            if (Points.Any())
            {
                //Set bounding box encompassing all mask points
                totalMaskEnvelope = new Envelope(
                    Points.Min(e => e.X), Points.Max(e => e.X),
                    Points.Min(e => e.Y), Points.Max(e => e.Y));
            }

            // When FilterInterior is false the roles swap: the inner action is applied outside the
            // mask and the outer action inside it.
            var innerValuesActionCorrected = FilterInterior ? innerValuesAction : outerValuesAction;
            var outerValuesActionCorrected = FilterInterior ? outerValuesAction : innerValuesAction;

            var size = coverage.Components[0].Values.Count;

            var maskPointCoordinates = Points.Select(p => p.Coordinate).ToList();

            for (var i = 0; i < size; i++)
            {
                var cellCenter = locationTransform(coverage, i);
                var isPointContained = false;

                // The cheap bounding-box test rejects most cells before the per-point tolerance
                // comparison. A cell just outside the box is rejected even if it lies within
                // snapping distance of a mask point.
                if (totalMaskEnvelope == null || totalMaskEnvelope.Contains(cellCenter))
                {
                    isPointContained = maskPointCoordinates.Any(c => EqualCoordinates(c, cellCenter));
                }

                // Exactly one of the two branches applies to each cell. A null action leaves the
                // cells on its side unchanged.
                if (innerValuesActionCorrected != null && isPointContained)
                {
                    var cellValue = getCoverageValue(coverage, i);
                    setCoverageValue(coverage, i, innerValuesActionCorrected(cellCenter, cellValue));
                }
                if (outerValuesActionCorrected != null && !isPointContained)
                {
                    var cellValue = getCoverageValue(coverage, i);
                    setCoverageValue(coverage, i, outerValuesActionCorrected(cellCenter, cellValue));
                }
            }
        }

        private void ApplyPolygonMaskToCoverage<T>(ICoverage coverage, Func<ICoordinate, T, T> innerValuesAction, 
            Func<ICoordinate, T, T> outerValuesAction, Func<ICoverage, int, ICoordinate> locationTransform, 
            Func<ICoverage, int, T> getCoverageValue, Action<ICoverage, int, T> setCoverageValue) where T : IConvertible
        {
            var maskPolygonEnvelopes = Polygons.Select(p => p.EnvelopeInternal).ToList();
            IEnvelope totalMaskEnvelope = null;
            if (maskPolygonEnvelopes.Any())
            {
                //Set bounding box encompassing all mask polygons
                totalMaskEnvelope = new Envelope(
                    maskPolygonEnvelopes.Min(e => e.MinX), maskPolygonEnvelopes.Max(e => e.MaxX),
                    maskPolygonEnvelopes.Min(e => e.MinY), maskPolygonEnvelopes.Max(e => e.MaxY));
            }

            // Same role swap as for points: with FilterInterior false, cells inside the polygons
            // get the outer action.
            var actionCorrectedForFilter = FilterInterior ? innerValuesAction : outerValuesAction;
            var actionCorrectedForRemainder = FilterInterior ? outerValuesAction : innerValuesAction;

            var size = coverage.Components[0].Values.Count;

            // Coordinate arrays are built once per polygon so that the per-cell loop does not
            // rebuild them. The point-in-polygon test uses only the exterior coordinate sequence
            // as NumPoints counts it.
            var polygonXs = new Dictionary<Polygon, double[]>();
            var polygonYs = new Dictionary<Polygon, double[]>();
            foreach (var polygon in Polygons)
            {
                polygonXs[polygon] = polygon.Coordinates.Select(c => c.X).ToArray();
                polygonYs[polygon] = polygon.Coordinates.Select(c => c.Y).ToArray();
            }

            for (var i = 0; i < size; i++)
            {
                var center = locationTransform(coverage, i);
                var isInPolygons = false;
                if (totalMaskEnvelope == null || totalMaskEnvelope.Contains(center))
                {
                    var j = 0;
                    foreach (var p in Polygons)
                    {
                        // j stays in step with Polygons because maskPolygonEnvelopes was built
                        // from Polygons in the same order. It must advance for every polygon, even
                        // when the loop breaks early.
                        if (maskPolygonEnvelopes[j++].Contains(center))
                        {
                            isInPolygons = PointInPolygon.IsPointInPolygon(center.X, center.Y, p.NumPoints,
                                polygonXs[p], polygonYs[p]);
                            if (isInPolygons)
                            {
                                break;
                            }
                        }
                    }
                }
                isInPolygons = isInPolygons || Points.Any(p => EqualCoordinates(p.Coordinate, center));

                if (actionCorrectedForFilter != null && isInPolygons)
                {
                    var cellValue = getCoverageValue(coverage, i);
                    setCoverageValue(coverage, i, actionCorrectedForFilter(center, cellValue));
                }
                if (actionCorrectedForRemainder != null && !isInPolygons)
                {
                    var cellValue = getCoverageValue(coverage, i);
                    setCoverageValue(coverage, i, actionCorrectedForRemainder(center, cellValue));
                }
            }
        }

        /// <summary>
        /// Filters given features provider features using <see cref="Polygons"/>
        /// and <see cref="Points"/>.
        /// </summary>
        public IEnumerable<IFeature> FilterFeatures(IFeatureProvider featureProvider)
        {
            var features = featureProvider.Features.OfType<IFeature>().ToList();

            // With FilterInterior set, the result is the union of features inside the polygons and
            // features matching the points, and a feature matching both is returned twice.
            // Otherwise the two filters are chained, so only features outside every polygon and
            // away from every point remain.
            if (FilterInterior)
            {
                return FilterFeaturesByPolygons(features, featureProvider.FeatureType)
                    .Concat(FilterFeaturesByPoints(features, featureProvider.FeatureType));
            }
            // The list is materialised so that the point filter enumerates the polygon result only
            // once.
            return FilterFeaturesByPoints(FilterFeaturesByPolygons(features, featureProvider.FeatureType).ToList(),
                featureProvider.FeatureType);
        }

        private IEnumerable<IFeature> FilterFeaturesByPolygons(IList<IFeature> features, Type featureType)
        {
            // An empty polygon list selects nothing in interior mode and passes every feature
            // through in exterior mode, which keeps the union and chaining in FilterFeatures
            // correct.
            if (!Polygons.Any())
            {
                if (!FilterInterior)
                {
                    foreach (var feature in features)
                    {
                        yield return feature;
                    }
                }
                yield break;
            }

            if (typeof (IPointValue).IsAssignableFrom(featureType))
            {
                //point value features
                foreach (var pointValue in features.Cast<IPointValue>())
                {
                    // The envelope test is cheaper than Contains and filters out most polygons for
                    // point values.
                    if (
                        Polygons.Any(
                            p =>
                                p.EnvelopeInternal.Contains(pointValue.X, pointValue.Y) &&
                                p.Contains(pointValue.Geometry)))
                    {
                        if (FilterInterior)
                        {
                            yield return pointValue;
                        }
                    }
                    else
                    {
                        if (!FilterInterior)
                        {
                            yield return pointValue;
                        }
                    }
                }

                yield break;
            }

            foreach (var feature in features)
            {
                if (
                    Polygons.Any(
                        p =>
                            p.Contains(feature.Geometry)))
                {
                    if (FilterInterior)
                    {
                        yield return feature;
                    }
                }
                else
                {
                    if (!FilterInterior)
                    {
                        yield return feature;
                    }
                }
            }
        }

        private IEnumerable<IFeature> FilterFeaturesByPoints(IList<IFeature> features, Type featureType)
        {
            // An empty point list behaves like an empty polygon list: nothing is selected in
            // interior mode, and everything passes in exterior mode.
            if (!Points.Any())
            {
                if (!FilterInterior)
                {
                    foreach (var feature in features)
                    {
                        yield return feature;
                    }
                }
                yield break;
            }

            var maskPointCoordinates = Points.Select(p => p.Coordinate).ToList();

            IEnvelope totalMaskEnvelope = null;
            if (maskPointCoordinates.Any())
            {
                //Set bounding box encompassing all mask points
                totalMaskEnvelope = new Envelope(
                    maskPointCoordinates.Min(e => e.X), maskPointCoordinates.Max(e => e.X),
                    maskPointCoordinates.Min(e => e.Y), maskPointCoordinates.Max(e => e.Y));
            }

            if (typeof(IPointValue).IsAssignableFrom(featureType))
            {
                //point value features
                foreach (var pointValue in features.Cast<IPointValue>())
                {
                    if (totalMaskEnvelope != null && totalMaskEnvelope.Contains(pointValue.X, pointValue.Y) &&
                        maskPointCoordinates.Any(c => EqualCoordinates(c, new Coordinate(pointValue.X, pointValue.Y))))
                    {
                        if (FilterInterior)
                        {
                            yield return pointValue;
                        }
                    }
                    else
                    {
                        if (!FilterInterior)
                        {
                            yield return pointValue;
                        }
                    }
                }

                yield break;
            }

            // Only point geometries take part. Features with other geometries are never returned
            // by this filter, even in exterior mode.
            foreach (var feature in features.Where(f => f.Geometry is IPoint))
            {
                if (totalMaskEnvelope != null && 
                    totalMaskEnvelope.Contains(feature.Geometry.Coordinate.X, feature.Geometry.Coordinate.Y) &&
                    maskPointCoordinates.Any(c => EqualCoordinates(c, feature.Geometry.Coordinate)))
                {
                    if (FilterInterior)
                    {
                        yield return feature;
                    }
                }
                else
                {
                    if (!FilterInterior)
                    {
                        yield return feature;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value at the coverage location nearest to the given point.
        /// </summary>
        public static void SetNearestPointValue<T>(ICoverage coverage, ICoordinate point, T value,
            ICoordinateSystem coordinateSystem) where T : IConvertible
        {
            Func<ICoverage, int, ICoordinate> locationTransform;
            Func<ICoverage, int, T> getCoverageValue;
            Action<ICoverage, int, T> setCoverageValue;
            InitialiseAccessDelegates(coverage, out locationTransform, out getCoverageValue, out setCoverageValue);

            var index = GetNearestFeatureIndex(coverage, point, coordinateSystem, locationTransform);
            // -1 means no location was found, and then nothing is written.
            if (index != -1)
            {
                setCoverageValue(coverage, index, value);
            }
        }

        private static int GetNearestFeatureIndex(ICoverage coverage, ICoordinate point, ICoordinateSystem coordinateSystem,
            Func<ICoverage, int, ICoordinate> locationTransform)
        {

            // Unstructured grids find the index themselves, so the linear scan and the coordinate
            // system are not used for them.
            if (coverage is UnstructuredGridCoverage)
            {
                return ((UnstructuredGridCoverage)coverage).GetFeatureIndexAtCoordinate(point);
            }

            var size = coverage.Components[0].Values.Count;

            double leastSquaredDistance = double.MaxValue;
            int squaredDistanceIndex = -1;

            for (var i = 0; i < size; i++)
            {
                var featureCoordinate = locationTransform(coverage, i);
                double squaredDistance;
                if (coordinateSystem != null)
                {
                    // With a coordinate system the geodetic distance is compared as is, not
                    // squared. The comparison stays valid because only the ordering matters.
                    squaredDistance = GeodeticDistance.Distance(coordinateSystem, featureCoordinate, point);
                }
                else
                {
                    squaredDistance = (featureCoordinate.X - point.X)*(featureCoordinate.X - point.X) +
                                      (featureCoordinate.Y - point.Y)*(featureCoordinate.Y - point.Y);
                }

                // Strict less-than keeps the lowest index when several locations are equally near.
                // The result is -1 only for an empty coverage.
                if (squaredDistance < leastSquaredDistance)
                {
                    leastSquaredDistance = squaredDistance;
                    squaredDistanceIndex = i;
                }
            }

            return squaredDistanceIndex;
        }

        /// <summary>
        /// Get the coordinate of a grid-cell in the coverage.
        /// </summary>
        public static ICoordinate GetCoverageLocation(ICoverage coverage, int i)
        {
            if (coverage is INetworkCoverage)
            {
                return GetNetworkCoverageLocation(coverage, i);
            }
            if (coverage is UnstructuredGridVertexCoverage)
            {
                return GetUnstructuredGridVertexCoverageLocation(coverage, i);
            }
            if (coverage is UnstructuredGridCellCoverage)
            {
                return GetUnstructuredGridCellCoverageLocation(coverage, i);
            }
            if (coverage is UnstructuredGridFlowLinkCoverage)
            {
                return GetUnstructuredGridFlowLinkCoverageLocation(coverage, i);
            }
            if (coverage is IDiscreteGridPointCoverage)
            {
                return GetDiscreteGridPointCoverageLocation(coverage, i);
            }
            // Same type precedence as in InitialiseAccessDelegates except for the network check,
            // which comes first here.
            throw new NotImplementedException("Coverage of type " + coverage.GetType() + " is not implemented yet");
        }

        private static void InitialiseAccessDelegates<T>(ICoverage coverage,
            out Func<ICoverage, int, ICoordinate> locationTransform,
            out Func<ICoverage, int, T> getCoverageValue,
            out Action<ICoverage, int, T> setCoverageValue)
            where T : IConvertible
        {

            locationTransform = null;
            getCoverageValue = GetCoverageValueSingleArgument;
            setCoverageValue = SetCoverageValueSingleArgument;
            // The unstructured subtypes are tested before INetworkCoverage and
            // IDiscreteGridPointCoverage, so a coverage matching several of these is always
            // handled as unstructured.
            if (coverage is UnstructuredGridCoverage)
            {
                if (coverage is UnstructuredGridVertexCoverage)
                {
                    locationTransform = GetUnstructuredGridVertexCoverageLocation;
                }
                if (coverage is UnstructuredGridCellCoverage)
                {
                    locationTransform = GetUnstructuredGridCellCoverageLocation;
                }
                if (coverage is UnstructuredGridFlowLinkCoverage)
                {
                    locationTransform = GetUnstructuredGridFlowLinkCoverageLocation;
                    // Only the flow-link branch returns early. Vertex and cell coverages fall
                    // through to the end with the single-argument accessors already set. A grid
                    // coverage matching none of the three subtypes leaves locationTransform null.
                    return;
                }
            }
            else if (coverage is INetworkCoverage)
            {
                locationTransform = GetNetworkCoverageLocation;
                return;
            }
            else if (coverage is IDiscreteGridPointCoverage)
            {
                locationTransform = GetDiscreteGridPointCoverageLocation;
                // Grid-point coverages hold a two-dimensional value array, so the flat index is
                // split into two argument indices. Every other coverage reads and writes by a
                // single index.
                getCoverageValue = GetCoverageValueTwoArguments;
                setCoverageValue = SetCoverageValueTwoArguments;
                return;
            }
            else
            {
                throw new NotImplementedException("Coverage of type " + coverage.GetType() + " is not supported");
            }
        }

        private static void SetCoverageValueSingleArgument<T>(ICoverage cov, int i, T value) where T : IConvertible
        {
            cov.Components[0].Values[i] = value;
        }

        private static T GetCoverageValueSingleArgument<T>(ICoverage cov, int i) where T : IConvertible
        {
            return (T)cov.Components[0].Values[i];
        }

        private static void SetCoverageValueTwoArguments<T>(ICoverage cov, int i, T value) where T : IConvertible
        {
            // Row-major flattening: with a second argument of fixed size 10, flat index 23 maps to
            // (2, 3).
            var firstArgumentIndex = i / cov.Arguments[1].FixedSize;
            var secondArgumentIndex = i - firstArgumentIndex * cov.Arguments[1].FixedSize;

            cov.Components[0].Values[firstArgumentIndex, secondArgumentIndex] = value;
        }

        private static T GetCoverageValueTwoArguments<T>(ICoverage cov, int i) where T : IConvertible
        {
            var firstArgumentIndex = i / cov.Arguments[1].FixedSize;
            var secondArgumentIndex = i - firstArgumentIndex * cov.Arguments[1].FixedSize;

            return (T)cov.Components[0].Values[firstArgumentIndex, secondArgumentIndex];
        }

        private static ICoordinate GetDiscreteGridPointCoverageLocation(ICoverage coverage, int i)
        {
            // Returns null for other coverage types rather than throwing.
            var coverage2D = coverage as IDiscreteGridPointCoverage;
            if (coverage2D == null)
            {
                return null;
            }

            var xi = coverage2D.X.Values[i];
            var yi = coverage2D.Y.Values[i];

            return new Coordinate(xi, yi);
        }

        private static ICoordinate GetNetworkCoverageLocation(ICoverage coverage, int i)
        {
            // The first argument holds network locations. Their feature geometry's first
            // coordinate is used as the position.
            var networkLocation = (INetworkLocation) coverage.Arguments[0].Values[i];
            return networkLocation.Feature.Geometry.Coordinate;
        }

        private static ICoordinate GetUnstructuredGridVertexCoverageLocation(ICoverage coverage, int i)
        {
            // The argument values are vertex indices into the grid, not positions in the value
            // array.
            var vertexIndex = (int) coverage.Arguments[0].Values[i];
            var ugc = (UnstructuredGridCoverage) coverage;
            return ugc.Grid.Vertices[vertexIndex];
        }

        private static ICoordinate GetUnstructuredGridCellCoverageLocation(ICoverage coverage, int i)
        {
            var cellIndex = (int)coverage.Arguments[0].Values[i];
            var ugc = (UnstructuredGridCoverage)coverage;
            return ugc.Grid.Cells[cellIndex].Center;
        }

        private static ICoordinate GetUnstructuredGridFlowLinkCoverageLocation(ICoverage coverage, int i)
        {
            var linkIndex = (int)coverage.Arguments[0].Values[i];
            var ugc = (UnstructuredGridCoverage)coverage;
            var grid = ugc.Grid;
            // A flow link is located at the center of its edge.
            return grid.FlowLinks[linkIndex].Edge.GetEdgeCenter(grid);
        }
    }
}
