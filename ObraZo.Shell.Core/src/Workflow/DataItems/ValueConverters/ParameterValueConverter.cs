/*
 * Base for converters that link a feature to a double-valued parameter. The feature is held in
 * Location, which OriginalValue also reads and writes, while subclasses supply ParameterName and
 * ConvertedValue. The untyped IValueConverter view forwards to the typed property, and DeepClone
 * builds a new instance of the runtime type and copies the shared properties.
 */
using System;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using ObraZo.Utils.Serialization;
using ObraZo.Utils.Threading;
using GeoAPI.Extensions.Feature;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    [Entity]
    public abstract class ParameterValueConverter : Unique<long>, INameable, IValueConverter
    {
        [Aggregation]
        public virtual IFeature Location { get; set; }
        public virtual string ParameterName { get; protected set; }
        public virtual string Name { get; set; }
        public virtual string Unit { get; set; }
        public override string ToString()
        {
            return Name;
        }
        
        public virtual object DeepClone()
        {
            // Passing true lets the non-public parameterless constructors that subclasses declare
            // be used.
            var parameterConverter = (ParameterValueConverter) Activator.CreateInstance(GetType(), true);
            parameterConverter.Location = Location;
            parameterConverter.ParameterName = ParameterName;
            parameterConverter.Name = Name;
            parameterConverter.Unit = Unit;
            // OriginalValue writes Location again, so the clone refers to the same feature object
            // rather than a copy.
            parameterConverter.OriginalValue = OriginalValue;
            return parameterConverter;
        }

        [Aggregation]
        public virtual object OriginalValue
        {
            get
            {
                return Location;
            }
            set
            {
                Location = (IFeature)value;
            }
        }

        public virtual Type OriginalValueType
        {
            get { return typeof (IFeature); }
        }

        public virtual Type ConvertedValueType
        {
            get { return typeof(double); }
        }

        object IValueConverter.ConvertedValue
        {
            get {return ConvertedValue; }
            set { ConvertedValue = Convert.ToDouble(value); }
        }

        [NoNotifyPropertyChange]
        public abstract double ConvertedValue { get; set; }

    }
}
