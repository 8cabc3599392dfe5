/*
 * A column of the binding list exposed as a PropertyDescriptor whose get and set go through the
 * row's indexer at its fixed column number. The list builds a fresh set of these on each refresh
 * and uses SameAs against the old set to decide whether to raise PropertyDescriptorChanged.
 */
using System;
using System.ComponentModel;

namespace ObraZo.Functions.Binding
{
    /// <summary>
    /// A column of a <see cref="FunctionBindingList"/> as a bindable property of its rows: Name is
    /// the variable's name, DisplayName adds its unit ("Time [s]").
    /// </summary>
    internal sealed class FunctionBindingListPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Position among the function's variables, arguments first and then components; passed to
        /// the row's indexer.
        /// </summary>
        private readonly int column;
        private readonly string displayName;
        private readonly Type propertyType;

        public FunctionBindingListPropertyDescriptor(string name, string displayName, Type propertyType, int column)
            : base(name, new Attribute[0])
        {
            this.column = column;
            this.displayName = displayName;
            this.propertyType = propertyType;
        }

        public int Column
        {
            get { return column; }
        }

        public override string DisplayName
        {
            get { return displayName; }
        }

        public override Type ComponentType
        {
            get { return typeof(FunctionBindingListRow); }
        }

        /// <summary>
        /// Every column, the argument included, reports itself writable.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return propertyType; }
        }

        /// <summary>
        /// Values cannot be reset, so ResetValue below does nothing.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            var row = component as FunctionBindingListRow;
            // A component that is not a row reads as null instead of throwing, unlike SetValue.
            return row == null ? null : row[column];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            var row = component as FunctionBindingListRow;
            if (row == null)
            {
                throw new ArgumentException("Not a row of a function binding list.", "component");
            }
            row[column] = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Whether another descriptor describes the same column (same name, caption and type).
        /// </summary>
        public bool SameAs(FunctionBindingListPropertyDescriptor other)
        {
            // The column index is compared too, so the same variable shown at another position
            // counts as a changed descriptor.
            return other != null && other.column == column && other.Name == Name &&
                   other.displayName == displayName && other.propertyType == propertyType;
        }
    }
}
