using System;

namespace ObraZo.Utils.Collections
{
    /// <summary>
    /// Describes one change of a collection: the item added, removed or put in place of another.
    /// Setting Cancel in a CollectionChanging handler stops the change.
    /// </summary>
    public class NotifyCollectionChangingEventArgs : EventArgs
    {
        public NotifyCollectionChangingEventArgs(NotifyCollectionChangeAction action, object item, int index, int oldIndex)
        {
            Action = action;
            Item = item;
            Index = index;
            OldIndex = oldIndex;
        }

        public NotifyCollectionChangeAction Action { get; set; }

        public object Item { get; set; }

        public int Index { get; set; }

        public int OldIndex { get; set; }

        public bool Cancel { get; set; }
    }

    public delegate void NotifyCollectionChangingEventHandler(object sender, NotifyCollectionChangingEventArgs e);

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangingEventArgs e);
}
