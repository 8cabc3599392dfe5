/*
 * Supplies the points for a sample-based spatial operation from an extra input named "samples",
 * which the public constructor registers as accepting point-value features; GetPoints returns only
 * the features of that input's provider that are IPointValue.
 */
using System.Linq;
using GeoAPI.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;

namespace SharpMap.SpatialOperations
{
    public class AddSamplesOperation : SampleSpatialOperation
    {
        protected AddSamplesOperation()
        {
            
        }
        public AddSamplesOperation(bool hasMainInput) : base(hasMainInput)
        {
            Inputs.Add(new SpatialOperationData(this){Name="samples",FeatureType=typeof(IPointValue)});

        }

        private IFeatureProvider SamplesInput
        {
            get
            {
                // First throws if no input named "samples" exists, so this relies on the input
                // registered by the public constructor.
                return Inputs.First(i => i.Name == "samples").Provider;
            }
        }

        public override System.Collections.Generic.IEnumerable<IPointValue> GetPoints()
        {
            return SamplesInput.Features.OfType<IPointValue>();
        }

    }
}
