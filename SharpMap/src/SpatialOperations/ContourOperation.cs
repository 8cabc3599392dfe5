using System;
using System.Collections.Generic;
using System.Linq;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GisSharpBlog.NetTopologySuite.Geometries;
using GisSharpBlog.NetTopologySuite.LinearReferencing;
using log4net;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;
using ObraZo.Utils.Aop;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// In this contour operation a set of point samples (with a z value) is calculated from the line
    /// features that are the result of the base operation.
    /// 
    /// The user can specify the distance between these samples (in m).
    /// </summary>
    [Entity]
    public class ContourOperation : SampleSpatialOperation
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (ContourOperation));
        
        /// <summary>
        /// Upper bound on length divided by spacing for each single feature, checked by
        /// ValidateSampleDistance.
        /// </summary>
        public const int maxGeneratedPoints = 20000;

        private double sampleSpacing = 0;

        protected ContourOperation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContourOperation"/> class.
        /// </summary>
        /// <param name="hasMainInput">if set to <c>true</c> [has main input].</param>
        public ContourOperation(bool hasMainInput) : base(hasMainInput)
        {
            // Added after any "input" data the base constructor adds, so the main input, when
            // present, comes before "mask".
            Inputs.Add(new SpatialOperationData(this) { Name = "mask", FeatureType = typeof(IFeature) });
        }

        private double defaultValue = 0;

        /// <summary>
        /// Gets or sets the desired sample spacing in [m to be used for generating samples on curve features].
        /// </summary>
        /// <value>
        /// The desired sample spacing.
        /// </value>
        public virtual double DesiredSampleSpacing
        {
            get
            {
                return sampleSpacing;
            }
            set
            {
                // Assigning zero is ignored, so the previous spacing stays and the operation is
                // not marked dirty.
                if (value == 0)
                {
                    return;
                }
                sampleSpacing = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Gets or sets the default value for generated points.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public virtual double DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
                SetDirty();
            }
        }

        public override IEnumerable<IPointValue> GetPoints()
        {
            var points = new List<IPointValue>();

            foreach (LineString contour in Contours)
            {
                //only handle two points at a time
                for (int j = 0; j < contour.Coordinates.Length - 1; j++)
                {
                    var startCoord = contour.Coordinates[j];
                    var endCoord = contour.Coordinates[j + 1];
                    //add first point
                    points.Add(new PointValue {X = startCoord.X, Y = startCoord.Y, Value = DefaultValue});

                    var length = startCoord.Distance(endCoord);
                    if (DesiredSampleSpacing > 0 && length>DesiredSampleSpacing)
                    {
                        //add sample 
                        var howMany = Math.Ceiling((length - DesiredSampleSpacing) / DesiredSampleSpacing);
                        var spacing = length / (howMany + 1);
                        // The segment becomes its own line so that ExtractPoint distances are
                        // measured from startCoord.
                        var linesegment = new GisSharpBlog.NetTopologySuite.LinearReferencing.LengthIndexedLine(new LineString(new[] { startCoord, endCoord }));

                        for (int i = 1; i <= howMany; i++)
                        {
                            var location = spacing * i;
                            var coordinate = linesegment.ExtractPoint(location);
                            points.Add(new PointValue {X = coordinate.X, Y = coordinate.Y, Value = DefaultValue});
                        }
                    }
                }
            }

            return points;
        }

        public static bool ValidateSampleDistance(double userDistance, IEnumerable<IFeature> geometries)
        {
            // Each feature is checked on its own, not the total. A distance of zero or less is
            // always invalid, and an empty feature set passes.
            var valid = userDistance > 0 && geometries.All(g => g.Geometry.Length/userDistance <= maxGeneratedPoints);
            if (!valid)
            {
                Log.ErrorFormat("Invalid sample distance, nr. of samples per operation is limited to {0}", maxGeneratedPoints);
            }

            return valid;
        }
    }
}
