using System.Collections.Generic;
using System.Linq;
using GeoAPI.Extensions.Coverages;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// base class that outputs a collection of point values. Either by sampling, mixing input with a generated set or copying from the input.
    /// </summary>
    public abstract class SampleSpatialOperation : SpatialOperation
    {
        protected SampleSpatialOperation()
        {
        }

        protected SampleSpatialOperation(bool hasMainInput)
        {
            HasMainInput = hasMainInput;

            if (HasMainInput)
            {
                Inputs.Add(new SpatialOperationData(this) { Name = "input", FeatureType = typeof(IPointValue) });
            }
        }

        /// <summary>
        /// True if this operation adds it's input point to the output points.
        /// </summary>
        public virtual bool HasMainInput { get; protected set; }

        public abstract IEnumerable<IPointValue> GetPoints();

        protected override void OnExecute()
        {
            //we need to clone the result this way the operation inputs is not bound to the outup any more
            //this breaks the aggregation updating scheme in spectral (because the output features of the aggregation operation
            //in the spectral operation is directly taken as input)
            IEnumerable<IPointValue> result = GetPoints().Select(p => (IPointValue) p.Clone());

            Output.Provider = new PointCloudFeatureProvider()
                          {
                              PointCloud = new NetTopologySuite.Extensions.Coverages.PointCloud()
                              {
                                  PointValues = HasMainInput ?
                                      MainInput.Provider.Features.Cast<IPointValue>().Select(p => (IPointValue)p.Clone()).Concat(result).ToList() : 
                                      result.ToList(),
                                  CoordinateSystem = CoordinateSystem
                              },
                              CoordinateSystem = CoordinateSystem
                          };
        }

        protected override IFeatureProvider GetEmptyProviderOrNull()
        {
            // Same provider type and coordinate system as the executed output, but with an empty
            // point cloud.
            return new PointCloudFeatureProvider
                       {
                           PointCloud = new NetTopologySuite.Extensions.Coverages.PointCloud(),
                           CoordinateSystem = CoordinateSystem
                       };
        }
    }
}
