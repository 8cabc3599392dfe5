/*
 * Lets a property grid show a 1D model's parameter list as read-only rows in place of the model's
 * own properties. XBeachModelParametersCustomTypeDescriptor implements ICustomTypeDescriptor. Its
 * GetProperties turns each IXBeachModelParameter into an XBeachModelParameterPropertyDescriptor,
 * whose name, description and value come from the parameter itself. Attributes, class name,
 * converter, events and editor are delegated to the model through TypeDescriptor.
 * XBeachModelParametersTypeConverter gives the collapsed entry a count summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    /// <summary>
    /// Describes one parameter as a grid row; the component passed to its methods is ignored, since
    /// the parameter is captured at construction.
    /// </summary>
    public class XBeachModelParameterPropertyDescriptor : PropertyDescriptor
    {
        private readonly IXBeachModelParameter parameter;

        /// <summary>
        /// Passes null attributes to the base; Attributes below always returns an empty collection.
        /// </summary>
        public XBeachModelParameterPropertyDescriptor(IXBeachModelParameter parameter) : base(parameter.Name, null)
        {
            this.parameter = parameter;
        }

        public override AttributeCollection Attributes
        {
            get
            {
                return new AttributeCollection();
            }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override System.Type ComponentType
        {
            get
            {
                return typeof(IXBeachModelParameter);
            }
        }

        public override string DisplayName
        {
            get
            {
                return parameter.Name;
            }
        }

        public override string Description
        {
            get
            {
                return parameter.Description;
            }
        }

        public override object GetValue(object component)
        {
            // Reads the captured parameter rather than the component, so each row shows its own
            // parameter whatever object the grid passes.
            return parameter.GetValue();
        }

        public override bool IsReadOnly
        {
            get
            {
                // Because the row is read-only, the grid offers no editing, and SetValue is left
                // with an empty body.
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return parameter.Name;
            }
        }

        public override System.Type PropertyType
        {
            get
            {
                // This is the runtime type of the parameter object, not of the value GetValue
                // returns; the grid uses it to pick an editor and converter.
                return parameter.GetType();
            }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
        }

        public override string ToString()
        {
            return parameter.Name;
        }
    }

    /// <summary>
    /// Holds the model in the inherited data field and answers the grid's type-description queries
    /// for it.
    /// </summary>
    public class XBeachModelParametersCustomTypeDescriptor : ObjectProperties<XBeach1DModelBase>, ICustomTypeDescriptor
    {
        public IEnumerable<IXBeachModelParameter> GetParameters()
        {
            return data == null ? null : data.Parameters;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Creates one descriptor per parameter, in the order Parameters yields them; the true
            // flag makes the collection read-only.
            return new PropertyDescriptorCollection(data.Parameters.Select(p => new XBeachModelParameterPropertyDescriptor(p)).OfType<PropertyDescriptor>().ToArray(),true);
        }

        public AttributeCollection GetAttributes()
        {
            // Passing true skips any custom descriptor on the model, so these answers come from
            // the model's own type metadata.
            return TypeDescriptor.GetAttributes(data,true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(data,true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(data,true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(data,true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(data,true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(data,true);
        }

        public object GetEditor(System.Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(data,editorBaseType,true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(data,true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(data,attributes,true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every parameter row is returned.
            return GetProperties();
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The model, not this wrapper, is reported as the owner of every parameter row.
            return data;
        }
    }

    /// <summary>
    /// Type converter - used for showing XBeach parameters in property grid
    /// </summary>
    public class XBeachModelParametersTypeConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string) && value is XBeachModelParametersCustomTypeDescriptor)
            {
                var parameters = ((XBeachModelParametersCustomTypeDescriptor)value).GetParameters();
                // E.g. three parameters show as "Count (3)", and no model gives "Count (0)".
                return string.Format("Count ({0})", parameters == null ? 0 : parameters.Count());
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
