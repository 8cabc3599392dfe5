/*
 * Wraps a list of data items so callers see and edit a plain list of their values of type T. Each
 * add or insert wraps the value in a new DataItem, and each lookup finds the first data item whose
 * Value is the same object. Reads cast each Value to T. Events from the inner list are raised
 * again with this adapter as the sender and the item's value in place of the data item. A data
 * item's Value change reaches listeners as a Replace collection change. The DataItems setter sets
 * up the subscriptions, and they are removed when the list is swapped or on Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// Presents the values of a list of data items as an evented list.
    /// </summary>
    // Not an entity: its events are its own, so the build does not weave its setters.
    [PropertyChanged.DoNotNotify]
    public class DataItemsEventedListAdapter<T> : IEventedList<T>, IDataItemsEventedListAdapter
        where T : class
    {
        /// <summary>
        /// Backing list that carries the event subscriptions made in the DataItems setter, so
        /// replacing it must go through the setter.
        /// </summary>
        private IEventedList<IDataItem> dataItems;

        public IEventedList<IDataItem> DataItems
        {
            get
            {
                return dataItems;
            }
            set
            {
                // Detaches from the old list first, so a swapped-out list no longer drives this
                // adapter's events.
                if (dataItems != null)
                {
                    UnSubscribeToDataItemList();
                }

                dataItems = value;

                // A null value also fails this check and throws, since null is never an
                // INotifyPropertyChanged.
                if (!(dataItems is INotifyPropertyChanged))
                {
                    throw new System.ArgumentException(Resources.DataItemsEventedListAdapter_DataItems_Cannot_fake_an_eventedlist_without_propertychanged_interface_);
                }

                SubscribeToDataItemList();
            }
        }

        public System.Type ItemType
        {
            get { return typeof (T); }
        }

        /// <summary>
        /// Leaves dataItems null, a case that Dispose guards against.
        /// </summary>
        private DataItemsEventedListAdapter()
        {
        }

        public DataItemsEventedListAdapter(IEventedList<IDataItem> dataItems)
        {
            DataItems = dataItems;
        }

        private void UnSubscribeToDataItemList()
        {
            DataItems.CollectionChanged -= DataItemsCollectionChanged;
            DataItems.CollectionChanging -= DataItemsCollectionChanging;
            DataItems.PropertyChanged -= DataItemListAdapterPropertyChanged;
            DataItems.PropertyChanging -= DataItemListAdapterPropertyChanging;
        }

        private void SubscribeToDataItemList()
        {
            DataItems.CollectionChanged += DataItemsCollectionChanged;
            DataItems.CollectionChanging += DataItemsCollectionChanging;
            DataItems.PropertyChanged += DataItemListAdapterPropertyChanged;
            DataItems.PropertyChanging += DataItemListAdapterPropertyChanging;
        }

        private void DataItemListAdapterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FireCollectionChangedForValue(sender, e);

            // Property changes raised by individual data items are not passed on as property
            // changes. Only the Value case reaches listeners, as a collection Replace through the
            // call above.
            if (PropertyChanged != null && !(sender is IDataItem))
            {
                PropertyChanged(sender, e);
            }
        }

        private void DataItemListAdapterPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (PropertyChanging != null && !(sender is IDataItem))
            {
                PropertyChanging(sender, e);
            }
        }

        //hack so it seems one may change the value instead of the item itself
        private void FireCollectionChangedForValue(object sender, PropertyChangedEventArgs e)
        {
            if (CollectionChanged == null || !(sender is IDataItem))
            {
                return;
            }

            // Only a Value change counts, and other data item properties raise nothing here.
            // Example: if the item at index 2 changes its Value, listeners get a Replace carrying
            // the new value, read back through this[2], at index 2 with old index -1.
            if (e.PropertyName == "Value")
            {
                // A sender not found in the list gives -1 and is ignored.
                var i = DataItems.IndexOf((IDataItem) sender);
                if (i >= 0)
                {
                    CollectionChanged(this,
                                   new NotifyCollectionChangingEventArgs(NotifyCollectionChangeAction.Replace, this[i], i, -1));
                }
            }
        }

        private void DataItemsCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Items that are not the concrete DataItem class are not relayed, even if they
            // implement IDataItem.
            if (CollectionChanging == null || !(e.Item is DataItem))
            {
                return;
            }

            var dataItem = (DataItem) e.Item;

            // Keeps the action and indices but swaps the data item for its value, so listeners see
            // T values that match the adapter's own indexing.
            CollectionChanging(this, new NotifyCollectionChangingEventArgs(e.Action, dataItem.Value, e.Index, e.OldIndex));
        }
        
        private void DataItemsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (CollectionChanged == null || !(e.Item is DataItem))
            {
                return;
            }

            var dataItem = (DataItem) e.Item;

            CollectionChanged(this, new NotifyCollectionChangingEventArgs(e.Action, dataItem.Value, e.Index, e.OldIndex));
        }


        
        private IDataItem GetDataItem(T item)
        {
            // Matches by reference, not Equals, so an equal but distinct value is not found. If
            // the same object sits in several data items, the first one wins. Contains, IndexOf
            // and Remove all depend on this lookup.
            return DataItems.FirstOrDefault(d => ReferenceEquals(d.Value, item));
        }

        #region IEventedList<T> Members
        
        public void AddRange(IEnumerable<T> enumerable)
        {
            // Each value gets its own new DataItem, and the whole range goes to the inner list in
            // one AddRange call.
            DataItems.AddRange(enumerable.Select(a => (IDataItem) new DataItem(a)));
        }

        #endregion

        #region IConvertedEnumerator<TTarget, TSource>

        /// <summary>
        /// Convert the items in the collection to those expeced by the IEventedList interface. 
        ///
        /// This conversion can be replaced by a generic solution for an Enumerator any time. 
        /// 
        /// See http://stackoverflow.com/questions/1675142/c-sharp-yield-with-a-type-conversion
        /// </summary>
        public class ConvertedEnumerator<TTarget, TSource> : IEnumerator<TTarget>
        {
            private readonly System.Func<TSource, TTarget> toTarget;
            private readonly IEnumerator<TSource> sourceEnumerator;

            public ConvertedEnumerator(IEnumerator<TSource> sourceEnumerator, System.Func<TSource, TTarget> toTarget)
            {
                this.sourceEnumerator = sourceEnumerator;
                this.toTarget = toTarget;
            }

            #region IDisposable Members

            public void Dispose()
            {
                sourceEnumerator.Dispose();
            }

            #endregion

            #region IEnumerator<TTarget> Members

            public bool MoveNext()
            {
                return sourceEnumerator.MoveNext();
            }

            public void Reset()
            {
                sourceEnumerator.Reset();
            }

            public TTarget Current
            {
                // Converts on every read of Current, not once per MoveNext.
                get { return toTarget(sourceEnumerator.Current); }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            #endregion
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            // The cast throws InvalidCastException if a data item holds a value that is not a T,
            // and it throws when Current is read.
            return new ConvertedEnumerator<T, IDataItem>(DataItems.GetEnumerator(), di => (T)di.Value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            DataItems.Add(new DataItem(item));
        }

        public int Add(object value)
        {
            // Throws InvalidCastException when value is not a T. The number returned is Count
            // after the add.
            Add((T)value);
            return Count;
        }

        public bool Contains(object value)
        {
            return Contains((T)value);
        }

        public void Clear()
        {
            DataItems.Clear();
        }

        public int IndexOf(object value)
        {
            return IndexOf((T)value);
        }

        public void Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        public void Remove(object value)
        {
            Remove((T)value);
        }

        public bool Contains(T item)
        {
            return DataItems.Any(d => ReferenceEquals(item, d.Value));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Walks the converted enumerator. An array too short to hold Count items from
            // arrayIndex throws IndexOutOfRangeException partway through, after the earlier slots
            // are written.
            foreach (var t in this)
            {
                array[arrayIndex++] = t;
            }
        }

        public bool Remove(T item)
        {
            var dataItem = GetDataItem(item);

            return dataItem != null && DataItems.Remove(dataItem);
        }

        public void CopyTo(System.Array array, int index)
        {
            // The cast needs an array whose runtime type converts to T[]; any other array throws
            // InvalidCastException.
            CopyTo((T[])array, index);
        }

        public int Count
        {
            get { return DataItems.Count; }
        }

        /// <summary>
        /// SyncRoot, IsSynchronized and IsFixedSize are not set anywhere in this class, so they
        /// stay null and false.
        /// </summary>
        public object SyncRoot { get; private set; }

        public bool IsSynchronized { get; private set; }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize { get; private set; }

        public int IndexOf(T item)
        {
            var dataItem = GetDataItem(item);

            // Returns -1 when no data item holds this exact object.
            if (dataItem == null)
            {
                return -1;
            }

            return DataItems.IndexOf(dataItem);
        }

        public void Insert(int index, T item)
        {
            // Wraps the value, and the index follows the inner list's rules for valid positions.
            DataItems.Insert(index, new DataItem(item));
        }

        public void RemoveAt(int index)
        {
            DataItems.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        public T this[int index]
        {
            get { return (T) DataItems[index].Value; }
            // Writes into the existing data item instead of replacing it, so the list sees no
            // collection change. Listeners learn of the change only if the item's Value
            // PropertyChanged reaches the handler above.
            set { DataItems[index].Value = value; }
        }

        #endregion

        #region INotifyCollectionChange Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event NotifyCollectionChangingEventHandler CollectionChanging;

        #endregion

        public bool SkipChildItemEventBubbling { get; set; }

        #region IEditableObject Members

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        bool INotifyPropertyChange.HasParent { get; set; }

        /// <summary>
        /// Only unsubscribes, leaving the inner list and its items as they are.
        /// </summary>
        public void Dispose()
        {
            if (DataItems != null)
            {
                UnSubscribeToDataItemList();
            }
        }

        #endregion
    }
}
