/*
 * Implements a data item whose value is a collection of other data items, kept in an evented list
 * and exposed through a typed list adapter. Assigning DataItems is the central path: it detaches
 * the old list's handlers and owner, attaches the new list, makes this set the owner of every
 * item, and rebuilds or retargets the adapter. List events then keep ownership and role in step as
 * items are added or replaced. Two event-argument classes carry the source and target of link and
 * unlink operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Reflection;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// Holds a set of <see cref="DataItem"/> instances and acts as their owner.
    /// </summary>
    [Entity]
    public partial class DataItemSet : DataItem, IDataItemSet
    {
        private const string DefaultName = "new data item set";

        private IEventedList<IDataItem> dataItems;

        [NoNotifyCollectionChange]
        [NoNotifyPropertyChange]
        private IDataItemsEventedListAdapter dataItemValues;

        private Type itemType;

        private bool readOnly;

        public DataItemSet() : this(DefaultName) { }

        public DataItemSet(Type itemType) : this(DefaultName, itemType) { }

        public DataItemSet(string name, Type itemType) : this(name, "", itemType) { }

        public DataItemSet(string name, string tag, Type itemType)
        {
            Name = name;
            // ValueType names the raw item list, while Value returns the adapter.
            ValueType = typeof(IEventedList<IDataItem>);
            Tag = tag;
            
            // itemType must be assigned before DataItems, because the DataItems setter builds the
            // adapter from itemType.
            this.itemType = itemType;
            DataItems = new EventedList<IDataItem>();
        }

        public DataItemSet(IEnumerable initialItems, string name, DataItemRole role, Type itemType)
            : this(initialItems, name, role, true, itemType) { }

        public DataItemSet(IEnumerable initialItems, string name, DataItemRole role, bool itemsAreRemoveable, Type itemType)
            : this(initialItems, name, role, itemsAreRemoveable, "", itemType) { }

        public override object Value
        {
            get
            {
                // Callers reading Value get the typed adapter rather than the raw IDataItem list.
                return dataItemValues;
            }
            set
            {
            }
        }

        public virtual IEventedList<IDataItem> DataItems
        {
            get
            {
                return dataItems;
            }
            set
            {
                // The order matters: old handlers and owners are cleared before the field changes,
                // and the new list is wired only after it is stored.
                BeforeSetDataItems();
                dataItems = value;
                AfterSetDataItems();
            }
        }

        [EditAction]
        private void BeforeSetDataItems()
        {
            // Items in the outgoing list lose this set as owner before their handlers are removed.
            SetDataItemsOwner(null);
            if (dataItems != null)
            {
                dataItems.CollectionChanging -= dataItems_CollectionChanging;
                dataItems.CollectionChanged -= dataItems_CollectionChanged;
            }
        }

        [EditAction]
        private void AfterSetDataItems()
        {
            if (dataItems != null)
            {
                dataItems.CollectionChanged += dataItems_CollectionChanged;
                dataItems.CollectionChanging += dataItems_CollectionChanging;
            }

            // Every item already in the new list takes this set as owner, not just items added
            // later.
            SetDataItemsOwner(this); //set the owner
            if (dataItemValues != null)
            {
                dataItemValues.Dispose();
            }

            UpdateDataItemsListAdapter();
        }

        private void UpdateDataItemsListAdapter()
        {
            // A new adapter is built only when none exists yet or the item type differs; for
            // example, an itemType of string closes DataItemsEventedListAdapter<> as
            // DataItemsEventedListAdapter<string> over DataItems. Otherwise the existing adapter
            // is pointed at the new list.
            if (dataItemValues == null || itemType != dataItemValues.ItemType)
            {
                dataItemValues = (IDataItemsEventedListAdapter)TypeUtils.CreateGeneric(typeof(DataItemsEventedListAdapter<>), itemType, DataItems);
                return;
            }
            dataItemValues.DataItems = DataItems;
        }

        [EditAction]
        private void dataItems_CollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Events from a list that is no longer assigned to DataItems are ignored.
            if (sender != dataItems)
            {
                return;
            }

            var item = (IDataItem)e.Item;
            switch (e.Action)
            {
                // Owner and Role are set while the add is still pending, so an item already has
                // this set as owner and carries its role once it is in the list.
                case NotifyCollectionChangeAction.Add:
                    item.Owner = this;
                    item.Role = Role;
                    break;
            }
        }

        [EditAction]
        private void dataItems_CollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (sender != dataItems)
            {
                return;
            }

            var item = (IDataItem)e.Item;
            switch (e.Action)
            {
                // Replacement is handled after the change, giving the incoming item the same owner
                // and role as an added one.
                case NotifyCollectionChangeAction.Replace:
                    item.Owner = this;
                    item.Role = Role;
                    break;
            }
        }

        public override IEnumerable<object> GetDirectChildren()
        {
            // Children are the data items themselves, not the adapted values.
            return dataItems.Cast<object>();
        }

        private void SetDataItemsOwner(IDataItemOwner dataItemOwner)
        {
            if (dataItems != null)
            {
                foreach (var d in dataItems)
                {
                    d.Owner = dataItemOwner;
                }
            }
        }

        public override IProjectItem DeepClone()
        {
            var clone = new DataItemSet(Name, Tag, itemType)
            {
                Description = Description,
                Role = Role,
                ValueType = ValueType,
                ReadOnly = ReadOnly,
            };
            for (var i = 0; i < DataItems.Count; i++)
            {
                var clonedDataItem = (IDataItem)DataItems[i].DeepClone();
                // Items without an owner are still cloned and added, and adding them to the
                // clone's list sets the clone as owner through the Add handler.
                if ((DataItems[i].Owner != null))
                {
                    if (DataItems[i].Owner != this)
                    {
                        // An item owned by another set stops cloning with an exception naming the
                        // item and this set.
                        throw new InvalidOperationException(string.Format(Resources.DataItemSet_DeepClone_Data_item__0__must_have__1__as_owner, DataItems[i].Name, this));
                    }
                    clonedDataItem.Owner = clone;
                }
                // For example, a set holding two items owned by this set yields a clone whose two
                // cloned items are owned by the clone.
                clone.DataItems.Add(clonedDataItem);
            }
            return clone;
        }

        public virtual IEventedList<T> AsEventedList<T>() where T : class
        {
            // The cast only succeeds when T matches the adapter's item type; otherwise an
            // InvalidCastException is thrown.
            return (IEventedList<T>)dataItemValues;
        }

        public virtual bool CanRename(IDataItem item)
        {
            // Renaming and removal are allowed for every item unless the whole set is read-only.
            return !ReadOnly;
        }

        public virtual bool CanRemove(IDataItem item)
        {
            return !ReadOnly;
        }

        public virtual bool CanCopy(IDataItem item)
        {
            // Copying is refused for every item.
            return false;
        }

        public virtual bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }
    }

    /// <summary>
    /// Carries the two linkables of a pending link or unlink, and its inherited Cancel flag lets a
    /// handler stop the operation.
    /// </summary>
    public class LinkingUnlinkingEventArgs<T> : System.ComponentModel.CancelEventArgs where T : ILinkable<T>
    {
        
        private T source;
        private T target;

        public LinkingUnlinkingEventArgs(T source, T target)
        {
            this.source = source;
            this.target = target;
        }

        /// <summary>
        /// This is the data store that will be linked to the data item.
        /// </summary>
        public T Source
        {
            get { return source; }
        }

        /// <summary>
        /// This is the data item that will be linked to.
        /// </summary>
        public T Target
        {
            get { return target; }
        }

        /// <summary>
        /// If true the destination gets the data from the source (source overwrites target).
        /// Else the source will get data from the target (target overwrites source).
        /// </summary>
        public bool UseValueFromTarget { get; set; }
    }

    /// <summary>
    /// Reports a finished link or unlink, with the value held before the change.
    /// </summary>
    public class LinkedUnlinkedEventArgs<T> : EventArgs where T : ILinkable<T>
    {
        private T source;
        private T target;

        public LinkedUnlinkedEventArgs(T source, T target, object previousValue, bool relinking)
        {
            this.source = source;
            this.target = target;
            PreviousValue = previousValue;
            Relinking = relinking;
        }

        /// <summary>
        /// This is the data store that will be linked to the data item.
        /// </summary>
        public T Source
        {
            get { return source; }
        }

        /// <summary>
        /// This is the data item that will be linked to.
        /// </summary>
        public T Target
        {
            get { return target; }
        }

        public object PreviousValue { get; private set; }
        /// <summary>
        /// Relinking is set only by the constructor and marks an operation that links again.
        /// </summary>
        public bool Relinking { get; private set; }
    }
}
