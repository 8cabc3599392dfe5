/*
 * Exposes one named property of a held object as the converted value: reading ConvertedValue runs
 * that property's getter on OriginalValue, and writing it runs the setter. The reflection lookup
 * runs once, on first access, and is cached behind the initialized flag. Later changes to
 * PropertyName or to OriginalValue's type are therefore not picked up.
 */
using System;
using System.Linq;
using System.Reflection;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    public class PropertyValueConverter : Unique<long>, IExplicitValueConverter
    {
        private MethodInfo getPropertyMethod;
        private bool initialized;
        private MethodInfo setPropertyMethod;

        protected PropertyValueConverter() {}

        public PropertyValueConverter(object originalValue, string propertyName)
        {
            OriginalValue = originalValue;
            PropertyName = propertyName;
        }

        [NoNotifyPropertyChange]
        public virtual object ConvertedValue
        {
            get
            {
                Initialize(OriginalValue);

                return getPropertyMethod.Invoke(OriginalValue, null);
            }
            set
            {
                Initialize(OriginalValue);

                AdjustOriginalValue(value);
            }
        }

        /// <summary>
        /// Stored as given rather than derived from the property; DeepClone copies it to the clone.
        /// </summary>
        public virtual System.Type ConvertedValueType { get; set; }

        public void Update(DateTime time, object value = null)
        {
            // The time argument is unused; with the default value, the property is set to null.
            ConvertedValue = value;
        }

        [Aggregation]
        public virtual object OriginalValue { get; set; }

        public virtual System.Type OriginalValueType
        {
            get { return OriginalValue.GetType(); }
        }

        public virtual string PropertyName { get; set; }

        public virtual object DeepClone()
        {
            // The clone starts with empty caches, so it repeats the lookup on its first access.
            return new PropertyValueConverter(OriginalValue, PropertyName)
            {
                ConvertedValueType = ConvertedValueType
            };
        }

        private void Initialize(object instance)
        {
            if (initialized)
            {
                return;
            }

            // First throws InvalidOperationException when no public property has exactly this
            // name.
            var property = instance.GetType().GetProperties().First(p => p.Name == PropertyName);

            getPropertyMethod = property.GetGetMethod();
            // This is null for a property without a public setter, so a later write fails in
            // AdjustOriginalValue.
            setPropertyMethod = property.GetSetMethod();

            initialized = true;
        }

        private void AdjustOriginalValue(object value)
        {
            setPropertyMethod.Invoke(OriginalValue, new[] { value });
        }
    }
}
