/*
 * Lets a property grid show any IList as a summary row, "[count]", that expands into one read-only
 * row per element, named "[1]" to "[n]". Values that are not lists fall back to the base
 * expandable-object behavior for both the text and the rows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// Shows an array in a property grid as a row that expands into one row per element.
    /// </summary>
    public class ExpandableArrayConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var array = value as IList;
            if (destinationType == typeof(string) && array != null)
            {
                // For example, a list of three elements shows as "[3]".
                return string.Format("[{0}]", array.Count);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var array = value as IList;
            if (array == null)
            {
                return base.GetProperties(context, value, attributes);
            }
            // Builds one descriptor per index from 0 to Count - 1; an empty list gives a row with
            // no children.
            return new PropertyDescriptorCollection(Enumerable.Range(0, array.Count)
                .Select(i => (PropertyDescriptor)new ElementDescriptor(array, i)).ToArray());
        }

        private class ElementDescriptor : SimplePropertyDescriptor
        {
            private readonly IList array;
            private readonly int index;

            /// <summary>
            /// Row names are 1-based, so index 0 becomes "[1]". The row's type is the element's
            /// runtime type when the row is made, or object when the element is null.
            /// </summary>
            public ElementDescriptor(IList array, int index)
                : base(array.GetType(), string.Format("[{0}]", index + 1), array[index] != null ? array[index].GetType() : typeof(object))
            {
                this.array = array;
                this.index = index;
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override object GetValue(object component)
            {
                // Reads the list each time, so the row shows the element's current value, not the
                // one it had when the row was made.
                return array[index];
            }

            /// <summary>
            /// Writes are ignored; the row reports itself read-only.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }
        }
    }
}
