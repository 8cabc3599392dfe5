using System;
using System.Collections.Generic;
using ObraZo.Utils.Editing;

namespace ObraZo.Utils.Data
{
    /// <summary>
    /// An entity whose changes can be grouped into a named edit: CurrentEditAction is the edit
    /// under way, if any. BeginEdit opens an edit, EndEdit or CancelEdit closes it; edits may
    /// nest, and closing an inner edit makes the outer one current again.
    /// </summary>
    [Serializable]
    public abstract class EditableObjectUnique<T> : Unique<T>
    {
        [NonSerialized]
        private Stack<IEditAction> openEditActions;

        public virtual IEditAction CurrentEditAction { get; set; }

        public virtual void BeginEdit(IEditAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            if (openEditActions == null)
            {
                openEditActions = new Stack<IEditAction>();
            }
            openEditActions.Push(CurrentEditAction);
            CurrentEditAction = action;
        }

        /// <summary>
        /// Closes the current edit, keeping its changes.
        /// </summary>
        public virtual void EndEdit()
        {
            CloseEdit("EndEdit");
        }

        /// <summary>
        /// Closes the current edit; the caller has undone its changes.
        /// </summary>
        public virtual void CancelEdit()
        {
            CloseEdit("CancelEdit");
        }

        private void CloseEdit(string caller)
        {
            if (openEditActions == null || openEditActions.Count == 0)
            {
                throw new InvalidOperationException(caller + " without BeginEdit");
            }
            CurrentEditAction = openEditActions.Pop();
        }
    }
}
