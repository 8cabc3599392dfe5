using System.ComponentModel;

namespace ObraZo.Controls
{
    /// <summary>
    /// Generic form of <see cref="ITypeEditor"/>. Subclasses <see cref="ITypeEditor"/> and adds
    /// new property: <see cref="EditableValue"/>.
    /// </summary>
    /// <remarks>Types implementing <see cref="ITypeEditor"/> can be registered to edit any object or property
    /// using the attribute of <see cref="EditorAttribute">Editor</see>.
    /// </remarks>
    /// <typeparam name="T">The type of the sub-member.</typeparam>
    public interface ITypeEditor<T> : ITypeEditor
    {
        /// <summary>
        /// Gets or sets the editable value of the given property.
        /// </summary>
        T EditableValue
        {
            // Typed as T so callers need no cast; the interface sets no value before the first
            // set.
            get;
            // Setting replaces the edited value; the interface itself sets no rule for null.
            set;
        }
    }
}
