/*
 * Passes a held object through unchanged: ConvertedValue reads and writes OriginalValue directly,
 * and both type properties report that object's runtime type. DeepClone builds a new converter
 * around the same object reference rather than copying the object.
 */
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    public class AggregationValueConverter : Unique<long>, IValueConverter
    {
        protected AggregationValueConverter() {}

        public AggregationValueConverter(object originalValue)
        {
            OriginalValue = originalValue;
        }

        [Aggregation]
        public object OriginalValue { get; set; }

        [NoNotifyPropertyChange]
        public object ConvertedValue
        {
            get { return OriginalValue; }
            set { OriginalValue = value; }
        }

        public System.Type OriginalValueType
        {
            // Throws NullReferenceException when OriginalValue is null, as does
            // ConvertedValueType, which delegates here.
            get { return OriginalValue.GetType(); }
        }

        public System.Type ConvertedValueType
        {
            get { return OriginalValueType; }
        }

        public override string ToString()
        {
            return string.Format(Resources.AggregationValueConverter_ToString__convertor__reference_to__0_, OriginalValue);
        }

        public object DeepClone()
        {
            return new AggregationValueConverter(OriginalValue);
        }
    }
}
