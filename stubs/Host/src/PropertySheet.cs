// A plain stand-in for the framework's host application, not the host itself: what the property
// grid is given. Mono 6.8's PropertyGrid shows nothing at all when a property's category has the
// same text as the property's name (as in DalreNix.Plugins.XBeach.Common.Gui's
// WaveInputListProperties: category and name "Spectra"); for such a property sheet the grid gets
// this wrapper, which passes every property through and only makes such a category differ by a
// trailing space.
using System;
using System.ComponentModel;
using System.Linq;

namespace XBeachG.Host
{
    internal sealed class PropertySheet : ICustomTypeDescriptor
    {
        private readonly object properties;

        private PropertySheet(object properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// The object to show in the grid: the property sheet itself, or the wrapper when needed.
        /// </summary>
        public static object For(object properties)
        {
            if (properties == null)
            {
                return null;
            }
            var clash = TypeDescriptor.GetProperties(properties).Cast<PropertyDescriptor>()
                                      .Any(p => p.IsBrowsable && p.Category == p.DisplayName);
            return clash ? new PropertySheet(properties) : properties;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var inner = attributes != null ? TypeDescriptor.GetProperties(properties, attributes) : TypeDescriptor.GetProperties(properties);
            return new PropertyDescriptorCollection(inner.Cast<PropertyDescriptor>().Select(p => (PropertyDescriptor)new PassedOn(p, properties)).ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return properties;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(properties);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(properties);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(properties);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(properties);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(properties, editorBaseType);
        }

        /// <summary>
        /// Unlike the properties, no events of the wrapped object are passed on, and
        /// GetDefaultEvent and GetDefaultProperty give null whatever it defines.
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        public override string ToString()
        {
            return properties.ToString();
        }

        private sealed class PassedOn : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;
            private readonly object owner;

            public PassedOn(PropertyDescriptor inner, object owner) : base(inner)
            {
                this.inner = inner;
                this.owner = owner;
            }

            public override string Category
            {
                get { return inner.Category == inner.DisplayName ? inner.Category + " " : inner.Category; }
            }

            public override string DisplayName
            {
                get { return inner.DisplayName; }
            }

            public override string Description
            {
                get { return inner.Description; }
            }

            public override bool IsBrowsable
            {
                get { return inner.IsBrowsable; }
            }

            public override TypeConverter Converter
            {
                get { return inner.Converter; }
            }

            public override Type ComponentType
            {
                get { return inner.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return inner.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return inner.PropertyType; }
            }

            public override object GetEditor(Type editorBaseType)
            {
                return inner.GetEditor(editorBaseType);
            }

            public override bool CanResetValue(object component)
            {
                return inner.CanResetValue(Owner(component));
            }

            public override object GetValue(object component)
            {
                return inner.GetValue(Owner(component));
            }

            public override void ResetValue(object component)
            {
                inner.ResetValue(Owner(component));
            }

            public override void SetValue(object component, object value)
            {
                inner.SetValue(Owner(component), value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return inner.ShouldSerializeValue(Owner(component));
            }

            private object Owner(object component)
            {
                // The grid hands back the wrapper, or null, as the component; the wrapped object
                // is used instead, since the inner descriptors belong to it.
                return component is PropertySheet || component == null ? owner : component;
            }
        }
    }
}
