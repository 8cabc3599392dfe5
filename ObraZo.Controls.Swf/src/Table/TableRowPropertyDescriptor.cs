/*
 * Wraps an item property so that the grid's columns read and write through the rows view. Reads
 * and resets on the new-row placeholder give null or do nothing. Every set goes to
 * TableRowsView.SetValue, which sets the object's property, or for the placeholder adds a new
 * object. Name, type and read-only flag come from the wrapped property.
 */
using System;
using System.ComponentModel;

namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// A property of the data's objects as the table's rows have it: the new-row line has no
    /// value, and setting one there adds an object to the data with that value.
    /// </summary>
    internal sealed class TableRowPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor property;
        private readonly TableRowsView rows;

        public TableRowPropertyDescriptor(PropertyDescriptor property, TableRowsView rows) : base(property)
        {
            this.property = property;
            this.rows = rows;
        }

        /// <summary>
        /// ApplySort unwraps this descriptor, so sort keys are read straight from the objects.
        /// </summary>
        public PropertyDescriptor Property
        {
            get { return property; }
        }

        public override string DisplayName
        {
            get { return property.DisplayName; }
        }

        public override Type ComponentType
        {
            get { return property.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return property.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return property.PropertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return !(component is NewRowPlaceholder) && property.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            // A null component also gives null rather than reaching the inner property.
            return component is NewRowPlaceholder || component == null ? null : property.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            if (!(component is NewRowPlaceholder))
            {
                property.ResetValue(component);
            }
        }

        public override void SetValue(object component, object value)
        {
            // The view counts this call, so that a reset raised meanwhile is told only after the
            // grid's edit has finished.
            rows.SetValue(property, component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
