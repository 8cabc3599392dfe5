using System;
using ObraZo.Utils.Editing;

namespace ObraZo.Utils.Data
{
    /// <summary>
    /// An entity whose changes can be grouped into a named edit: CurrentEditAction is the edit
    /// under way, if any.
    /// </summary>
    [Serializable]
    public abstract class EditableObjectUnique<T> : Unique<T>
    {
        public virtual IEditAction CurrentEditAction { get; set; }
    }
}
