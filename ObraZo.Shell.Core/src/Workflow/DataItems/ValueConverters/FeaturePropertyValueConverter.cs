using ObraZo.Utils.Aop;
using ObraZo.Utils.Comparing;
using ObraZo.Utils.Reflection;
using GeoAPI.Extensions.Feature;
using PostSharp.Extensibility;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    public class FeaturePropertyValueConverter : ParameterValueConverter
    {
        private string propertyName;

        /// <summary>
        /// Needed by DeepClone, which creates copies through this parameterless constructor.
        /// </summary>
        protected FeaturePropertyValueConverter() { }

        public FeaturePropertyValueConverter(IFeature feature, string propertyName)
        {
            Location = feature;
            this.propertyName = propertyName;
        }

        public override string ParameterName
        {
            get
            {
                return propertyName;
            }
            protected set
            {
                propertyName = value;
            }
        }

        public override double ConvertedValue
        {
            get
            {
                // The boxed result is unboxed straight to double, so a property of another numeric
                // type, such as int, throws InvalidCastException.
                return (double)TypeUtils.GetPropertyValue(Location, propertyName, true);
            }
            set
            {
                TypeUtils.SetPropertyValue(Location, propertyName, value);
            }
        }

        public override string Name { get; set; }
    }
}
