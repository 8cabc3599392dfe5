/*
 * DataItem holds its own value but shows the value of its source while linked, and LinkTo and
 * Unlink keep the source's LinkedBy list in step. Setting the value moves the change subscriptions
 * from the old value to the new one, so property and collection changes inside the value are
 * passed on to this item's listeners. DeepClone makes an unlinked copy of the own value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ObraZo.Utils;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// Holds a value in a project or a model. A linked data item shows the value of its source.
    /// Changes within the value are passed on through PropertyChanged, with the changed object as
    /// sender.
    /// </summary>
    public class DataItem : EditableObjectUnique<long>, IDataItem, IItemContainer
    {
        /// <summary>
        /// The item's own value. While linked, it is hidden by the getter but kept, and the setter
        /// still writes to it.
        /// </summary>
        private object value;
        private IDataItem linkedTo;

        /// <summary>
        /// Each constructor chains to this one, so LinkedBy is never null after construction.
        /// </summary>
        public DataItem()
        {
            LinkedBy = new List<IDataItem>();
        }

        /// <summary>
        /// The name comes from the value when the value is nameable; otherwise it is null.
        /// </summary>
        public DataItem(object value) : this(value, value is INameable ? ((INameable)value).Name : null)
        {
        }

        /// <summary>
        /// ValueType is the runtime type of the value, or object when the value is null; the role
        /// is Input and there is no tag.
        /// </summary>
        public DataItem(object value, string name) : this(value, name, value != null ? value.GetType() : typeof(object), DataItemRole.Input, null)
        {
        }

        public DataItem(object value, string name, Type valueType, DataItemRole role, string tag) : this()
        {
            Name = name;
            ValueType = valueType;
            Role = role;
            Tag = tag;
            // Set last and through the setter, so the value's events are subscribed to. A null
            // value returns early at the equality check.
            Value = value;
        }

        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        public virtual event NotifyCollectionChangingEventHandler CollectionChanging;

        public virtual event EventHandler<LinkingUnlinkingEventArgs<IDataItem>> Linking;

        public virtual event EventHandler<LinkedUnlinkedEventArgs<IDataItem>> Linked;

        public virtual event EventHandler<LinkingUnlinkingEventArgs<IDataItem>> Unlinking;

        public virtual event EventHandler<LinkedUnlinkedEventArgs<IDataItem>> Unlinked;

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string Tag { get; set; }

        public virtual DataItemRole Role { get; set; }

        public virtual Type ValueType { get; set; }

        public virtual bool Hidden { get; set; }

        public virtual IDataItemOwner Owner { get; set; }

        bool INotifyCollectionChange.SkipChildItemEventBubbling { get; set; }

        public virtual object Value
        {
            // A source that is itself linked passes on its own source's value, so a chain of links
            // shows the value at its end.
            get { return linkedTo != null ? linkedTo.Value : value; }
            set
            {
                // object.Equals handles nulls; an equal value changes nothing, subscribes to
                // nothing and raises no event.
                if (Equals(this.value, value))
                {
                    return;
                }
                // The old value's events are dropped before it is replaced, so its later changes
                // are no longer passed on.
                Unsubscribe(this.value);
                this.value = value;
                Subscribe(this.value);
                OnPropertyChanged("Value");
            }
        }

        public virtual IDataItem LinkedTo
        {
            get { return linkedTo; }
        }

        public virtual IList<IDataItem> LinkedBy { get; private set; }

        public virtual bool IsLinked
        {
            get { return linkedTo != null; }
        }

        /// <summary>
        /// Shows the value of the source from now on; handlers of Linking may cancel.
        /// </summary>
        public virtual void LinkTo(IDataItem source, bool keepRelatedDataStructure = false)
        {
            // Linking is raised before anything changes, so a cancel leaves the item and both
            // lists untouched.
            var linking = new LinkingUnlinkingEventArgs<IDataItem>(source, this);
            if (Linking != null)
            {
                Linking(this, linking);
            }
            if (linking.Cancel)
            {
                return;
            }
            // Read before the link changes, so it is the value shown until now, which may be an
            // earlier source's value.
            var previousValue = Value;
            var relinking = linkedTo != null;
            if (relinking)
            {
                // Leaving the old source's LinkedBy list keeps this item listed under one source
                // only.
                linkedTo.LinkedBy.Remove(this);
            }
            linkedTo = source;
            source.LinkedBy.Add(this);
            // Raised although the own value is unchanged, because the getter now returns the
            // source's value.
            OnPropertyChanged("Value");
            if (Linked != null)
            {
                Linked(this, new LinkedUnlinkedEventArgs<IDataItem>(source, this, previousValue, relinking));
            }
        }

        /// <summary>
        /// Stops showing the source's value; with keepRelatedDataStructure the item keeps the
        /// source's value as its own.
        /// </summary>
        public virtual void Unlink(bool keepRelatedDataStructure = false)
        {
            // An unlinked item returns at once, raising neither Unlinking nor Unlinked.
            if (linkedTo == null)
            {
                return;
            }
            var source = linkedTo;
            var unlinking = new LinkingUnlinkingEventArgs<IDataItem>(source, this);
            if (Unlinking != null)
            {
                Unlinking(this, unlinking);
            }
            if (unlinking.Cancel)
            {
                return;
            }
            // The value shown while linked, taken before the link is dropped.
            var previousValue = source.Value;
            source.LinkedBy.Remove(this);
            linkedTo = null;
            if (keepRelatedDataStructure)
            {
                // Written to the field directly, skipping the setter's equality check, event
                // subscription and notification; without this flag the own value from before the
                // link shows again.
                value = previousValue;
            }
            OnPropertyChanged("Value");
            if (Unlinked != null)
            {
                Unlinked(this, new LinkedUnlinkedEventArgs<IDataItem>(source, this, previousValue, false));
            }
        }

        /// <summary>
        /// The child is the shown value, so a linked item's walk goes on into its source's value; a
        /// null value gives no child.
        /// </summary>
        public virtual IEnumerable<object> GetDirectChildren()
        {
            if (Value != null)
            {
                yield return Value;
            }
        }

        /// <summary>
        /// A data item with the same properties and a copy of the value: a deep copy where the
        /// value can make one, a clone, or else the value itself.
        /// </summary>
        public virtual IProjectItem DeepClone()
        {
            // Created through the type's parameterless constructor. The link, LinkedBy and Owner
            // are not carried over, so the clone is unlinked.
            var clone = (DataItem)Activator.CreateInstance(GetType(), true);
            clone.Name = Name;
            clone.Description = Description;
            clone.Tag = Tag;
            clone.Role = Role;
            clone.ValueType = ValueType;
            clone.Hidden = Hidden;
            // The own field is used, not Value, so a linked item's clone copies its hidden own
            // value rather than the source's.
            var deepCloneable = value as IDeepCloneable;
            var cloneable = value as ICloneable;
            // A deep copy is preferred, then Clone; otherwise the clone shares the same object.
            // The setter then subscribes the clone to it.
            clone.Value = deepCloneable != null ? deepCloneable.DeepClone() : cloneable != null ? cloneable.Clone() : value;
            return clone;
        }

        object IDeepCloneable.DeepClone()
        {
            return DeepClone();
        }

        public override string ToString()
        {
            return Name;
        }

        private void Subscribe(object item)
        {
            // Handlers are attached for each change interface the value implements; Unsubscribe
            // below mirrors this exactly.
            var notifyPropertyChanged = item as INotifyPropertyChanged;
            if (notifyPropertyChanged != null)
            {
                notifyPropertyChanged.PropertyChanged += ValuePropertyChanged;
            }
            var notifyCollectionChange = item as INotifyCollectionChange;
            if (notifyCollectionChange != null)
            {
                notifyCollectionChange.CollectionChanging += ValueCollectionChanging;
                notifyCollectionChange.CollectionChanged += ValueCollectionChanged;
            }
        }

        private void Unsubscribe(object item)
        {
            var notifyPropertyChanged = item as INotifyPropertyChanged;
            if (notifyPropertyChanged != null)
            {
                notifyPropertyChanged.PropertyChanged -= ValuePropertyChanged;
            }
            var notifyCollectionChange = item as INotifyCollectionChange;
            if (notifyCollectionChange != null)
            {
                notifyCollectionChange.CollectionChanging -= ValueCollectionChanging;
                notifyCollectionChange.CollectionChanged -= ValueCollectionChanged;
            }
        }

        private void ValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The value's own sender and arguments are passed on unchanged.
            ForwardPropertyChanged(sender, e);
        }

        private void ValueCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (CollectionChanging != null)
            {
                // Raised with the value as sender, so listeners can tell which object is changing.
                CollectionChanging(sender, e);
            }
        }

        private void ValueCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            // As with CollectionChanging, the value stays the sender, and nothing is raised when
            // there are no handlers.
            if (CollectionChanged != null)
            {
                CollectionChanged(sender, e);
            }
        }
    }
}
