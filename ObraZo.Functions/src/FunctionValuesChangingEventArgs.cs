using System;
using ObraZo.Utils.Collections;

namespace ObraZo.Functions
{
    /// <summary>
    /// Tells that a variable's values changed: one value added or removed at Index, or all
    /// values replaced (Replace with Index -1).
    /// </summary>
    public class FunctionValuesChangingEventArgs : EventArgs
    {
        public FunctionValuesChangingEventArgs(NotifyCollectionChangeAction action, int index)
        {
            Action = action;
            Index = index;
        }

        public NotifyCollectionChangeAction Action { get; private set; }

        public int Index { get; private set; }
    }
}
