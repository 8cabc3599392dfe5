/*
 * Wraps a List<T> so that every add, insert, remove, replace and clear first goes through
 * Changing, which can veto it, and then raises Changed. Items that raise property or collection
 * events are subscribed when they enter the list and unsubscribed when they leave, so their events
 * come out of this list's own events. The inner list is private, so every change passes through
 * these members and the subscriptions stay in step with the contents.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObraZo.Utils.Collections.Generic
{
    /// <summary>
    /// A list that raises CollectionChanging before and CollectionChanged after each add, remove
    /// and replace, and passes on the property and collection events of its items with the item
    /// (or the nested list) as sender.
    /// </summary>
    public class EventedList<T> : IEventedList<T>
    {
        /// <summary>
        /// The backing store; only this class touches it, which keeps each item's subscriptions
        /// matched to its presence in the list.
        /// </summary>
        private readonly List<T> list = new List<T>();

        public EventedList()
        {
        }

        /// <summary>
        /// A null sequence gives an empty list; each item goes through Add, so it is subscribed
        /// like any later addition, and since no handler can be attached yet inside the
        /// constructor, none can be vetoed.
        /// </summary>
        public EventedList(IEnumerable<T> items)
        {
            if (items != null)
            {
                AddRange(items);
            }
        }

        public event NotifyCollectionChangingEventHandler CollectionChanging;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// When true, the collection events of items are not passed on; their property events still
        /// are.
        /// </summary>
        public bool SkipChildItemEventBubbling { get; set; }

        public bool HasParent { get; set; }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return list[index]; }
            set
            {
                var old = list[index];
                // For a replace both index and oldIndex are the slot, and the event carries the
                // new value; a veto leaves the old item and its subscriptions untouched.
                if (!Changing(NotifyCollectionChangeAction.Replace, value, index, index))
                {
                    return;
                }
                // The old item is unsubscribed before it is overwritten, so its later events no
                // longer reach this list's listeners.
                Unsubscribe(old);
                list[index] = value;
                Subscribe(value);
                Changed(NotifyCollectionChangeAction.Replace, value, index, index);
            }
        }

        public void Add(T item)
        {
            // Appending is an insert at Count, so Add gets the same veto and events as Insert.
            Insert(list.Count, item);
        }

        public void AddRange(IEnumerable<T> enumerable)
        {
            foreach (var item in enumerable)
            {
                Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            // Add events pass -1 as oldIndex, since the item had no earlier place.
            if (!Changing(NotifyCollectionChangeAction.Add, item, index, -1))
            {
                return;
            }
            list.Insert(index, item);
            Subscribe(item);
            Changed(NotifyCollectionChangeAction.Add, item, index, -1);
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed.
            var index = list.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            var count = list.Count;
            RemoveAt(index);
            // A handler may cancel the removal, and RemoveAt then returns without a change;
            // comparing the counts reports false in that case.
            return list.Count < count;
        }

        public void RemoveAt(int index)
        {
            var item = list[index];
            if (!Changing(NotifyCollectionChangeAction.Remove, item, index, -1))
            {
                return;
            }
            // The item is out of the list before Changed is raised, so handlers see the list
            // without it.
            list.RemoveAt(index);
            Unsubscribe(item);
            Changed(NotifyCollectionChangeAction.Remove, item, index, -1);
        }

        public void Clear()
        {
            // Removing from the end keeps the indices of the items not yet removed, so each event
            // reports the item's real index: with three items the events report 2, 1 and 0. A
            // cancelled removal leaves that item in place and the loop goes on.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                RemoveAt(i);
            }
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool Changing(NotifyCollectionChangeAction action, T item, int index, int oldIndex)
        {
            // With no CollectionChanging handler nothing can cancel, so no args are built.
            if (CollectionChanging == null)
            {
                return true;
            }
            var args = new NotifyCollectionChangingEventArgs(action, item, index, oldIndex);
            CollectionChanging(this, args);
            // All handlers share the one args object; the change goes ahead only if Cancel is
            // false after all of them have run.
            return !args.Cancel;
        }

        private void Changed(NotifyCollectionChangeAction action, T item, int index, int oldIndex)
        {
            if (CollectionChanged != null)
            {
                // Changed carries the same args type as Changing; setting Cancel here has no
                // effect.
                CollectionChanged(this, new NotifyCollectionChangingEventArgs(action, item, index, oldIndex));
            }
        }

        private void Subscribe(T item)
        {
            // An item may implement any mix of the three interfaces, and each one found gets its
            // handler; Unsubscribe mirrors these checks one for one.
            var notifyPropertyChanged = item as INotifyPropertyChanged;
            if (notifyPropertyChanged != null)
            {
                notifyPropertyChanged.PropertyChanged += ItemPropertyChanged;
            }
            var notifyPropertyChanging = item as INotifyPropertyChanging;
            if (notifyPropertyChanging != null)
            {
                notifyPropertyChanging.PropertyChanging += ItemPropertyChanging;
            }
            var notifyCollectionChange = item as INotifyCollectionChange;
            if (notifyCollectionChange != null)
            {
                notifyCollectionChange.CollectionChanging += ItemCollectionChanging;
                notifyCollectionChange.CollectionChanged += ItemCollectionChanged;
            }
        }

        private void Unsubscribe(T item)
        {
            var notifyPropertyChanged = item as INotifyPropertyChanged;
            if (notifyPropertyChanged != null)
            {
                notifyPropertyChanged.PropertyChanged -= ItemPropertyChanged;
            }
            var notifyPropertyChanging = item as INotifyPropertyChanging;
            if (notifyPropertyChanging != null)
            {
                notifyPropertyChanging.PropertyChanging -= ItemPropertyChanging;
            }
            var notifyCollectionChange = item as INotifyCollectionChange;
            if (notifyCollectionChange != null)
            {
                notifyCollectionChange.CollectionChanging -= ItemCollectionChanging;
                notifyCollectionChange.CollectionChanged -= ItemCollectionChanged;
            }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // The item, not this list, is passed as sender, so listeners learn which item
                // changed.
                PropertyChanged(sender, e);
            }
        }

        private void ItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(sender, e);
            }
        }

        private void ItemCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            // A nested list's changes come out with the nested list as sender; since the same args
            // object reaches the nested list's Changing, a listener here can cancel them too.
            if (!SkipChildItemEventBubbling && CollectionChanging != null)
            {
                CollectionChanging(sender, e);
            }
        }

        private void ItemCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (!SkipChildItemEventBubbling && CollectionChanged != null)
            {
                CollectionChanged(sender, e);
            }
        }
    }
}
