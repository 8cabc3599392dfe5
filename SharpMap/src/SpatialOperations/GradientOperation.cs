using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Utils.Aop;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data;
using SharpMap.Data.Providers;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// Gradient operator.
    /// </summary>
    [Entity]
    public class GradientOperation : ValueOperationBase
    {
        /// <summary>
        /// Angle in degrees from east to west,
        /// counterclockwise positive.
        /// </summary>
        public virtual double Angle
        {
            get { return angle; }
            set
            {
                angle = value;
                SetDirty();
            }
        }

        public virtual double StartValue
        {
            get { return startValue; }
            set
            {
                startValue = value;
                SetDirty();
            }
        }

        public virtual double StopValue
        {
            get { return stopValue; }
            set
            {
                stopValue = value;
                SetDirty();
            }
        }


        /// <summary>
        /// Cache for the Cos/Sin of the angle
        /// </summary>
        private double cosAngle;
        private double sinAngle;

        private double minXValue;
        private double maxXValue;

        protected override void OnExecute()
        {
            // C# % keeps the sign of the angle, so -90 becomes -90 rather than 270. Cosine and
            // sine give the same result either way.
            cosAngle = Math.Cos(Math.PI * (Angle %360) /180);
            sinAngle = Math.Sin(Math.PI * (Angle %360) /180);

            //determine the minimum and maximum x-value of the masks (of its points when it has no polygons)
            List<double> xValues = (Polygons.Any() ? Polygons.SelectMany(p => p.Coordinates) : Points.Select(p => p.Coordinate))
                .Select(c => c.X*cosAngle + c.Y*sinAngle).ToList();
            minXValue = xValues.Min();
            maxXValue = xValues.Max();

            // The projection range must be cached before the base class calls GetValueForFeature.
            base.OnExecute();
        }

        protected override double GetValueForFeature(double x, double y)
        {
            // The projected position is normalised to the mask's extent. For example, with angle
            // 0, x from 10 to 20, start 0 and stop 100, a point at x=15 gives deltaX 0.5 and a
            // value of 50. Points beyond the extent give deltaX outside 0..1, which extrapolates
            // the gradient. If every vertex projects to the same value, the divisor is zero.
            double deltaX = (x*cosAngle + y*sinAngle - minXValue)/(maxXValue - minXValue);
            return deltaX*StopValue + (1-deltaX)*StartValue;
        }

        private double angle;
        private double startValue;
        private double stopValue;
    }

    public abstract class ValueOperationBase : SpatialOperation
    {
        protected ValueOperationBase()
        {
            // Same two named inputs as the crop and erase operations.
            Inputs.Add(new SpatialOperationData(this) { Name = "input", FeatureType = typeof(IFeature) });
            Inputs.Add(new SpatialOperationData(this) { Name = "mask", FeatureType = typeof(IFeature) });
        }

        public virtual PointwiseOperationType OperationType
        {
            get { return operationType; }
            set
            {
                operationType = value;
                SetDirty();
            }
        }

        protected override void OnExecute()
        {
            var mask = new FeatureProviderMask
                           {
                               Polygons = Polygons.ToList(),
                               Points = Points.ToList()
                           };

            //create a new feature provider with the data of the *first* input for now
            if (typeof(IPointValue).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                // The whole cloud is cloned, and only the points selected by the mask are modified
                // afterwards. Points outside the mask keep their cloned values.
                var outputPointCloud = new PointCloud
                                           {
                                               PointValues = MainInput.Provider.Features.Cast<IPointValue>().Select(pv => (IPointValue)pv.Clone()).ToList(),
                                               CoordinateSystem = CoordinateSystem
                                           };
                var outputProvider = new PointCloudFeatureProvider { PointCloud = outputPointCloud, CoordinateSystem = CoordinateSystem};

                foreach (var p in mask.FilterFeatures(outputProvider).Cast<IPointValue>())
                {
                    // Point clouds pass NaN as the no-data value. Because NaN never equals
                    // anything, the no-data branches in Evaluate never fire for points.
                    p.Value = Evaluate(p.Value, GetValueForFeature(p.X,p.Y), double.NaN, OperationType);
                }

                Output.Provider = outputProvider;

            }
            else if (typeof(ICoverage).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                var coverage = MainInput.Provider.GetFeature(0) as ICoverage;
                if (coverage != null)
                {
                    // The coverage is cloned so the input coverage is not modified.
                    var outputCoverage = (ICoverage)coverage.Clone();
                    var noDataValue = outputCoverage.Components[0].NoDataValue;

                    // Passing null as the second delegate leaves cells outside the mask with their
                    // existing values.
                    mask.ApplyToCoverage<double>(outputCoverage, (c, v) => Evaluate(v, GetValueForFeature(c.X, c.Y), (double)noDataValue, OperationType), null);
                    Output.Provider = new CoverageFeatureProvider{Coverage = outputCoverage, CoordinateSystem = CoordinateSystem};
                }
            }
        }

        protected abstract double GetValueForFeature(double x, double y);

        /// <summary>
        /// Combines an existing value with a mask value. Apart from the two overwrite modes, a
        /// no-data original stays no-data. Values are compared with ==, so a NaN no-data value is
        /// never matched.
        /// </summary>
        public static double Evaluate(double originalValue, double maskValue, double noDataValue, PointwiseOperationType operationType)
        {
            switch (operationType)
            {
                case (PointwiseOperationType.Overwrite):
                    // The original value is ignored, including when it is no-data.
                    return maskValue;
                case (PointwiseOperationType.OverwriteWhereMissing):
                    return originalValue == noDataValue ? maskValue : originalValue;
                case (PointwiseOperationType.Add):
                    return originalValue == noDataValue ? originalValue : originalValue + maskValue;
                case (PointwiseOperationType.Subtract):
                    return originalValue == noDataValue ? originalValue : originalValue - maskValue;
                case (PointwiseOperationType.Multiply):
                    return originalValue == noDataValue ? originalValue : originalValue * maskValue;
                case (PointwiseOperationType.Divide):
                    if (originalValue == noDataValue)
                        return originalValue;
                    else
                        return maskValue == 0 ? noDataValue : originalValue/maskValue;
                case PointwiseOperationType.Maximum:
                    return originalValue == noDataValue ? originalValue : Math.Max(originalValue, maskValue);
                case PointwiseOperationType.Minimum:
                    return originalValue == noDataValue ? originalValue : Math.Min(originalValue,maskValue);
                default:
                    // Enum values without a case throw NotImplementedException.
                    throw new NotImplementedException("Operation not supported");
            }
        }

        private PointwiseOperationType operationType;
    }
}
