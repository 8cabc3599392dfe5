/*
 * Keeps a model's data items in an evented list and watches each one. Adding an item makes the
 * model its owner and subscribes a handler to its PropertyChanged; removing the item unsubscribes
 * that handler. When an input item reports a change, the handler runs OnClearOutput, the hook that
 * subclasses override to drop their output, and ClearOutput runs the same hook on demand. The
 * list's collection events are passed on through the model's own CollectionChanged and
 * CollectionChanging. DeepClone builds a new instance of the runtime type and fills it with copies
 * of the data items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// A model that keeps its input and output as data items, found by tag. A change of an input
    /// (a new value, or a change within the value) clears the output, unless
    /// SuspendClearOutputOnInputChange is set or the model is running.
    /// </summary>
    public abstract class ModelBase : Activity, IModel, IItemContainer
    {
        /// <summary>
        /// The constructor subscribes to this list's events, so a list assigned here later gets no
        /// owner setting and no input tracking.
        /// </summary>
        protected IEventedList<IDataItem> dataItems;

        /// <summary>
        /// One handler per data item, kept so that the same delegate can be unsubscribed when the
        /// item is removed; each handler captures its own item.
        /// </summary>
        private readonly Dictionary<IDataItem, PropertyChangedEventHandler> inputHandlers =
            new Dictionary<IDataItem, PropertyChangedEventHandler>();

        protected ModelBase()
        {
            dataItems = new EventedList<IDataItem>();
            dataItems.CollectionChanged += DataItemsCollectionChanged;
            dataItems.CollectionChanging += DataItemsCollectionChanging;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event NotifyCollectionChangingEventHandler CollectionChanging;

        public virtual IEventedList<IDataItem> DataItems
        {
            get { return dataItems; }
        }

        public virtual object Owner { get; set; }

        /// <summary>
        /// The folder in which the model runs and writes its files.
        /// </summary>
        public virtual string ExplicitWorkingDirectory { get; set; }

        public virtual bool SuspendClearOutputOnInputChange { get; set; }

        public virtual bool ReadOnly { get; set; }

        bool INotifyCollectionChange.SkipChildItemEventBubbling { get; set; }

        public virtual IDataItem AddDataItem(object value, DataItemRole role, string tag)
        {
            var nameable = value as INameable;
            // A value that is INameable gives the name; otherwise the tag is used as the name too,
            // so a null value with tag "depth" gets the name "depth".
            return AddDataItem(value, nameable != null ? nameable.Name : tag, role, tag);
        }

        public virtual IDataItem AddDataItem(object value, string name, DataItemRole role, string tag)
        {
            // A null value gets ValueType object; any other value gets its runtime type.
            var dataItem = new DataItem(value, name, value != null ? value.GetType() : typeof(object), role, tag);
            dataItems.Add(dataItem);
            return dataItem;
        }

        /// <summary>
        /// The data item with the tag; null when there is none.
        /// </summary>
        public virtual IDataItem GetDataItemByTag(string tag)
        {
            // The comparison is exact and case-sensitive; when tags repeat, the first item in list
            // order wins.
            return dataItems.FirstOrDefault(d => d.Tag == tag);
        }

        public virtual object GetDataItemValueByTag(string tag)
        {
            var dataItem = GetDataItemByTag(tag);
            return dataItem != null ? dataItem.Value : null;
        }

        public virtual IEnumerable<object> GetDirectChildren()
        {
            return dataItems.Cast<object>();
        }

        /// <summary>
        /// Removes the output, as when an input changed.
        /// </summary>
        public virtual void ClearOutput()
        {
            OnClearOutput();
        }

        /// <summary>
        /// A new model of the same type, with copies of the data items' values.
        /// </summary>
        public virtual IProjectItem DeepClone()
        {
            // The true argument lets a non-public parameterless constructor be used; the runtime
            // type must have one.
            var clone = (ModelBase)Activator.CreateInstance(GetType(), true);
            clone.Name = Name;
            // The clone's own setting is saved here and put back at the end, so the copy keeps its
            // constructor's setting, not this model's.
            var suspend = clone.SuspendClearOutputOnInputChange;
            clone.SuspendClearOutputOnInputChange = true;
            // Drops any data items the clone's constructor added, so the clone holds only copies
            // of this model's items, in the same order; of ModelBase's own state, only Name is
            // copied besides them.
            clone.dataItems.Clear();
            foreach (var dataItem in dataItems)
            {
                clone.dataItems.Add((IDataItem)dataItem.DeepClone());
            }
            clone.SuspendClearOutputOnInputChange = suspend;
            return clone;
        }

        object IDeepCloneable.DeepClone()
        {
            return DeepClone();
        }

        public virtual bool CanCopy(IDataItem item)
        {
            return false;
        }

        public virtual bool CanRemove(IDataItem item)
        {
            return false;
        }

        public virtual bool CanRename(IDataItem item)
        {
            return false;
        }

        protected virtual void OnClearOutput()
        {
        }

        private bool IsRunning
        {
            get
            {
                // Only None, Cleaned and Failed count as not running; in any other status, input
                // changes leave the output in place.
                return Status != ActivityStatus.None && Status != ActivityStatus.Cleaned && Status != ActivityStatus.Failed;
            }
        }

        private void DataItemsCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Owner is set while the item is being added, before the Changed handler subscribes to
            // it.
            if (sender == dataItems && e.Action == NotifyCollectionChangeAction.Add)
            {
                ((IDataItem)e.Item).Owner = this;
            }
            if (CollectionChanging != null)
            {
                CollectionChanging(sender, e);
            }
        }

        private void DataItemsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            var dataItem = e.Item as IDataItem;
            // Only items of this model's own list get handlers; events from any sender are still
            // forwarded below.
            if (sender == dataItems && dataItem != null)
            {
                if (e.Action == NotifyCollectionChangeAction.Add)
                {
                    // The lambda ignores which property changed, so any change counts, whether a
                    // new value or a change within the value.
                    PropertyChangedEventHandler handler = (s, args) => DataItemPropertyChanged(dataItem);
                    inputHandlers[dataItem] = handler;
                    dataItem.PropertyChanged += handler;
                }
                else if (e.Action == NotifyCollectionChangeAction.Remove && inputHandlers.ContainsKey(dataItem))
                {
                    // Reached only for tracked items; removing an item that has no stored handler
                    // changes nothing.
                    dataItem.PropertyChanged -= inputHandlers[dataItem];
                    inputHandlers.Remove(dataItem);
                }
            }
            if (CollectionChanged != null)
            {
                CollectionChanged(sender, e);
            }
        }

        /// <summary>
        /// A data item tells of a new value and of changes within its value.
        /// </summary>
        private void DataItemPropertyChanged(IDataItem dataItem)
        {
            // Role must equal Input exactly, so an item flagged Input | Output (value 3) does not
            // clear the output.
            if (dataItem.Role == DataItemRole.Input && !SuspendClearOutputOnInputChange && !IsRunning)
            {
                OnClearOutput();
            }
        }
    }
}
