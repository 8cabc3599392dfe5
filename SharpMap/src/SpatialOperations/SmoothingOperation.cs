/*
 * Smooths the values of a point cloud or a coverage grid by repeatedly averaging each selected
 * sample with an inverse-distance-weighted estimate from its neighbours. OnExecute reads the main
 * input, flags the samples that lie inside any polygon of Polygons, and passes coordinates, values
 * and flags to Smooth. OperationType then narrows those flags to samples with or without data.
 * Each pass reads only the previous pass's values, so the order in which samples are visited does
 * not change the result. The smoothed values become a new point-cloud or coverage provider on
 * Output.
 */
#pragma warning disable 1591

namespace SharpMap.SpatialOperations
{
    using ObraZo.Utils.Aop;
    using ObraZo.Utils.Reflection;
    using GeoAPI.Extensions.Coverages;
    using GeoAPI.Extensions.Feature;
    using GeoAPI.Geometries;
    using GisSharpBlog.NetTopologySuite.Geometries;
    using NetTopologySuite.Extensions.Coverages;
    using SharpMap.Api;
    using SharpMap.Api.SpatialOperations;
    using SharpMap.Data;
    using SharpMap.Data.Providers;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    [Entity]
    public class SmoothingOperation : SpatialOperation
    {
        private int iterationCount;
        private OverwriteType operationType;
        private double inverseDistanceWeightExponent;

        /// <summary>
        /// ValidateExponent is the range check offered for this value; the setter stores any value
        /// and marks the operation dirty.
        /// </summary>
        public virtual double InverseDistanceWeightExponent
        {
            get { return inverseDistanceWeightExponent; }
            set
            {
                inverseDistanceWeightExponent = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Number of smoothing passes; zero or a negative count makes Smooth return an unchanged
        /// copy of the input values.
        /// </summary>
        public virtual int IterationCount
        {
            get { return iterationCount; }
            set
            {
                iterationCount = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Chooses which flagged samples Smooth may overwrite; All keeps the flags exactly as the
        /// polygon test set them.
        /// </summary>
        public virtual OverwriteType OperationType
        {
            get { return operationType; }
            set
            {
                operationType = value;
                SetDirty();
            }
        }

        public enum OverwriteType
        {
            [Description("Where Not Missing")]
            WhereNotMissing, 
            [Description("Where Missing")]
            WhereMissing, 
            [Description("All")]
            All, 
        }

        public SmoothingOperation()
        {
            // The inputs are registered in this order under the names "input" and "mask".
            Inputs.Add(new SpatialOperationData(this) { Name = "input", FeatureType = typeof(IFeature) });
            Inputs.Add(new SpatialOperationData(this) { Name = "mask", FeatureType = typeof(IFeature) });
        }

        protected override void OnExecute()
        {
            if (typeof(IPointValue).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                var pointValues = MainInput.Provider.Features.Cast<IPointValue>().ToList();

                var points = new List<ICoordinate>(pointValues.Select(p => new Coordinate(p.X, p.Y)));
                var values = pointValues.Select(p => p.Value).ToList();
                // Every sample starts unflagged, so only samples inside at least one polygon are
                // ever smoothed.
                var mask = Enumerable.Repeat(false, values.Count).ToList();

                for (int i = 0; i < mask.Count; i++)
                {
                    foreach (var cell in Polygons)
                    {
                        // The envelope test is a cheap rejection before the exact geometric
                        // containment test.
                        if (cell.EnvelopeInternal.Contains(points[i]) && cell.Contains(pointValues[i].Geometry))
                        {
                            mask[i] = true;
                        }
                    }
                }

                // Point clouds have no stored no-data value, so NaN marks missing values.
                IList<double> newValues = Smooth(points, values, mask, double.NaN);

                // The output keeps the original coordinates and order, pairing point i with
                // smoothed value i.
                Output.Provider = new PointCloudFeatureProvider()
                {
                    PointCloud = new PointCloud()
                    {
                        PointValues = Enumerable.Range(0, points.Count)
                            .Select(i => new NetTopologySuite.Extensions.Coverages.PointValue()
                                             {
                                                 X = points[i].X,
                                                 Y = points[i].Y,
                                                 Value = newValues[i]
                                             }).ToList<IPointValue>(),  
                        CoordinateSystem = CoordinateSystem
                    },
                    CoordinateSystem = CoordinateSystem
                };
            } 
            else if (typeof(ICoverage).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                // Only the first feature and its first component are smoothed, and each value's
                // location comes from its index in the grid.
                var coverage = MainInput.Provider.GetFeature(0) as ICoverage;
                var values = coverage.Components[0].Values.Cast<double>().ToList();
                var points = new List<ICoordinate>();
                var mask = Enumerable.Repeat(false, values.Count).ToList();

                for (int i = 0; i < values.Count; i++)
                {
                    ICoordinate point = FeatureProviderMask.GetCoverageLocation(coverage, i);

                    points.Add(point);

                    foreach (var cell in Polygons)
                    {
                        if (cell.EnvelopeInternal.Contains(point) && cell.Contains(new Point(point)))
                        {
                            mask[i] = true;
                        }
                    }
                }

                // The component's NoDataValue is used to recognise missing cells.
                IList<double> newValues = Smooth(points, values, mask, (double)coverage.Components[0].NoDataValue);


                // The clone leaves the input coverage unchanged; values are written only when
                // there are any, so an empty coverage is passed through as its plain clone.
                var newCoverage = (ICoverage)coverage.Clone();
                if (newValues.Any())
                {
                    newCoverage.SetValues(newValues);
                }

                Output.Provider = new CoverageFeatureProvider {Coverage = newCoverage, CoordinateSystem = CoordinateSystem };
            }
            else
            {
                throw new System.NotSupportedException("Cannot smooth input of this type: " + MainInput.Provider.FeatureType);
            }
        }

        /// <summary>
        /// Requires points, values and mask of equal length; a null mask flags every sample, and a
        /// non-null mask is changed in place by the OperationType filter.
        /// </summary>
        private IList<double> Smooth(IList<ICoordinate> points, IList<double> values, IList<bool> mask, double noDataValue)
        {
            if (mask == null)
            {
                mask = Enumerable.Range(0, points.Count).Select(i => true).ToList();
            }

            if (points.Count != mask.Count || points.Count != values.Count)
            {
                throw new System.ArgumentException("All lists should have same length");
            }

            // The neighbour graph is built once from the points and reused for every pass.
            var graph = new NeighboursGraph(points);
            var tmpValues = new List<double>(values);
            var newValues = new List<double>(values);

            switch (OperationType)
            {
                // Clears the flags on no-data samples, so only samples that already hold a value
                // are changed.
                case OverwriteType.WhereNotMissing:
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (IsNoData(values[i], noDataValue))
                        {
                            mask[i] = false;
                        }
                    }
                    break;
                // Clears the flags on samples that hold data, so only the gaps are filled.
                case OverwriteType.WhereMissing:
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (!IsNoData(values[i], noDataValue))
                        {
                            mask[i] = false;
                        }
                    }
                    break;
            }

            for (int iteration = 0; iteration < IterationCount; iteration++)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (mask[i])
                    {
                        // The estimate is computed from the previous pass's values in tmpValues,
                        // never from values already written in this pass.
                        var idw = graph.GetIdwInterpolatedValue(points[i], tmpValues, InverseDistanceWeightExponent, noDataValue);
                        // For example, a current value of 4 and an estimate of 8 give 6; a missing
                        // current value takes the estimate as it is, and a missing estimate keeps
                        // the current value.
                        var newValue = Average(tmpValues[i], idw, noDataValue);
                        newValues[i] = newValue;
                    }
                }
                // The snapshot is taken only after the whole pass has finished.
                tmpValues = new List<double>(newValues);
            }

            return newValues;
        }

        private static bool IsNoData(double value, double noDataValue)
        {
            // NaN never equals itself, so a NaN marker needs IsNaN rather than ==.
            return double.IsNaN(noDataValue) ? double.IsNaN(value) : value == noDataValue;
        }

        /// <summary>
        /// When exactly one side is no-data the other side is returned; when both are no-data, b is
        /// returned and the sample stays missing.
        /// </summary>
        private static double Average(double a, double b, double noDataValue)
        {
            if (double.IsNaN(noDataValue))
            {
                if (double.IsNaN(a))
                {
                    return b;
                }
                if (double.IsNaN(b))
                {
                    return a;
                }
            }
            else
            {
                if (a == noDataValue)
                {
                    return b;
                }
                if (b == noDataValue)
                {
                    return a;
                }
            }
            return (a + b)/2.0;
        }


        /// <summary>
        /// Accepts exponents strictly between 0 and 10, so 0 and 10 are both rejected.
        /// </summary>
        public static bool ValidateExponent(double value)
        {
            return value > 0 && value < 10;
        }

        public static bool ValidateIterationCount(int value)
        {
            // At least one pass is required.
            return value > 0;
        }
    }
}
