using System;
using ObraZo.Functions;
using ObraZo.Functions.Generic;
using ObraZo.Shell.Core.Workflow.DataItems.ValueConverters;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Comparing;
using ObraZo.Utils.Coverages;
using ObraZo.Utils.Reflection;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Extensions.Networks;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    public class NetworkCoverageLocationValueConverter : ParameterValueConverter
    {
        private INetworkCoverage networkCoverage;
     
        protected NetworkCoverageLocationValueConverter() { }

        public NetworkCoverageLocationValueConverter(INetworkCoverage coverage, INetworkFeature branchFeature)
        {
            networkCoverage = coverage;
            Location = branchFeature;
        }

        public override string ParameterName
        {
            get
            {
                return networkCoverage.Name;
            }
        }

        public override double ConvertedValue
        {
            get
            {
                // A time-dependent coverage reports its value at the last time step; an empty time
                // axis makes the index -1 and fails.
                if (networkCoverage.IsTimeDependent)
                {
                    IMultiDimensionalArray<DateTime> timeValues = networkCoverage.Time.Values;
                    DateTime lastTime = timeValues[timeValues.Count - 1];
                    // The constructor accepts any INetworkFeature, but evaluation needs an
                    // IBranchFeature, so other features fail here.
                    return (double) networkCoverage.Evaluate(lastTime, (IBranchFeature) Location);
                }
                return (double) networkCoverage.Evaluate((IBranchFeature) Location);
            }
            set
            {
                // Read-only: writes, including untyped ones through IValueConverter, always throw.
                throw new NotSupportedException();
            }
        }

        public override string Name { get; set; }

        public override object DeepClone()
        {
            var converter = (NetworkCoverageLocationValueConverter)base.DeepClone();
            converter.networkCoverage = networkCoverage;
            return converter;
        }
    }
}
