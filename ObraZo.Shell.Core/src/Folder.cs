/*
 * Represents a named folder in a project tree that holds project items (child folders, models and
 * data items) in an evented list and re-raises that list's collection and property events as its
 * own. Whenever an item enters or leaves the list, the folder becomes or stops being that item's
 * parent or owner. It does this lazily on first access to Items, and again on each add, replace or
 * remove. Removal of linked data items is vetoed before it happens. Typed views, name-based
 * lookup, recursive search, deep cloning and data item permission checks all work through the same
 * Items list.
 */
namespace ObraZo.Shell.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using ObraZo.Shell.Core.Extensions;
    using ObraZo.Shell.Core.Properties;
    using ObraZo.Shell.Core.Workflow;
    using ObraZo.Shell.Core.Workflow.DataItems;
    using ObraZo.Utils;
    using ObraZo.Utils.Aop;
    using ObraZo.Utils.Collections;
    using ObraZo.Utils.Collections.Generic;
    using ObraZo.Utils.Data;
    using log4net;

    public class Folder : EditableObjectUnique<long>, IProjectItem, IItemContainer, IDataItemOwner
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(Folder));

        private string name;
        /// <summary>
        /// Backing list for Items. Its four event subscriptions are managed only by the Items
        /// setter.
        /// </summary>
        private IEventedList<IProjectItem> items;
        /// <summary>
        /// False until the Items getter has claimed ownership of the current list's contents; the
        /// Items setter resets it for each new list.
        /// </summary>
        private bool ownersInitialized;

        /// <summary>
        /// Name given by the parameterless constructor.
        /// </summary>
        private const string DefaultName = "folder";
        private Folder parentFolder;
        private long id;
        private bool readOnly;

        [EntityObserver]
        public virtual IEventedList<IProjectItem> Items
        {
            get
            {
                // Runs once per assigned list, on the first read of Items after the setter, so
                // items added to the list before it was assigned still get this folder as parent
                // or owner.
                if (!ownersInitialized)
                {
                    //make sure we have a proper ownership structure
                    //if this is the first one to access folder contents (caused for example by framework during load) 
                    //then make sure we are the owner (so we respond to IsDirty on content changes for example the hardest
                    //problem is cyclic references
                    foreach (var item in items)
                    {
                        // Folder is tested before IModel and IDataItem, so an item matching
                        // several types only has its Parent set.
                        if (item is Folder)
                        {
                            (item as Folder).Parent = this;
                        }
                        else if (item is IModel)
                        {
                            (item as IModel).Owner = this;
                        }
                        else if (item is IDataItem)
                        {
                            (item as IDataItem).Owner = this;
                        }
                    }

                    ownersInitialized = true;
                }

                return items;
            }
            set
            {
                if (items != null)
                {
                    // Detaching the old list's handlers keeps a replaced list from still raising
                    // events through this folder.
                    items.CollectionChanged -= ItemsCollectionChanged;
                    items.CollectionChanging -= ItemsCollectionChanging;
                    items.PropertyChanged -= FireItemPropertyChanged;
                    items.PropertyChanging -= FireItemPropertyChanging;
                }

                items = value;
                ownersInitialized = false;

                items.CollectionChanging += ItemsCollectionChanging;
                items.CollectionChanged += ItemsCollectionChanged;
                items.PropertyChanged += FireItemPropertyChanged;
                items.PropertyChanging += FireItemPropertyChanging;
            }
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        bool INotifyCollectionChange.SkipChildItemEventBubbling { get; set; }

        public Folder() : this(DefaultName) {}

        public Folder(string name)
        {
            this.name = name;
            // Goes through the Items setter so the new list's events are hooked up from the start.
            Items = new EventedList<IProjectItem>();
        }

        private void ItemsCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Forwarded before any filtering, so subscribers also see changes coming from lists
            // deeper in the tree.
            FireItemCollectionChanging(sender, e);

            // Reference comparison against this folder's own list; reading Items here can also
            // trigger the one-time owner setup.
            if (sender != Items)
            {
                return; //don't care about child folders as much
            }

            if (e.Action == NotifyCollectionChangeAction.Remove)
            {
                // The prefix is the localized "moving" text plus a space. An edit action whose
                // name starts with it returns early, which also skips the link check below.
                if((CurrentEditAction != null && CurrentEditAction.Name.StartsWith(string.Format("{0} ", Resources.Folder_ItemsCollectionChanging_Moving))))
                {
                    //prevent push down owner changed to parent with these items so that we can move from folder to folder and not get in cyclic dep. state 
                    return;
                }
                
                var dataItem = e.Item as IDataItem;
                if (dataItem != null)
                {
                    var itemToDelete = (IDataItem)e.Item;
                    // A data item still referenced by others cannot be taken out; setting Cancel
                    // is how the changing event vetoes the removal.
                    if (itemToDelete.LinkedBy.Count != 0)
                    {
                        log.Error(Resources.Folder_ItemsCollectionChanging_Cannot_remove_item__It_is_linked_to_by_other_items);
                        e.Cancel = true;
                    }
                }
            }
        }

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Owners are corrected before the event is forwarded, so CollectionChanged subscribers
            // already see the new parent or owner.
            FixOwner(sender, e);
            FireItemCollectionChanged(sender, e);
        }

        private void FixOwner(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (sender != Items)
            {
                return;
            }

            // Only Add, Replace and Remove on this folder's own list change ownership; other
            // actions are ignored. For Replace only e.Item is updated.
            switch (e.Action)
            {
                case NotifyCollectionChangeAction.Add:
                case NotifyCollectionChangeAction.Replace:
                    if (e.Item is Folder)
                    {
                        (e.Item as Folder).Parent = this;
                    }
                    else if (e.Item is IModel)
                    {
                        (e.Item as IModel).Owner = this;
                    }
                    else if (e.Item is IDataItem)
                    {
                        (e.Item as IDataItem).Owner = this;
                    }
                    break;
                case NotifyCollectionChangeAction.Remove:
                    if (e.Item is Folder)
                    {
                        (e.Item as Folder).Parent = null;
                    }
                    else if (e.Item is IModel)
                    {
                        (e.Item as IModel).Owner = null;
                    }
                    else if (e.Item is IDataItem)
                    {
                        (e.Item as IDataItem).Owner = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// These Fire methods pass the original sender through unchanged, which lets subscribers
        /// tell which list in the tree raised the event.
        /// </summary>
        protected void FireItemCollectionChanging(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (CollectionChanging != null)
            {
                CollectionChanging(sender, e);
            }
        }

        protected void FireItemCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(sender, e);
            }
        }

        protected void FireItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }

        protected void FireItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(sender, e);
            }
        }

        #region IProjectItem Members

        [EntityObserver]
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [Aggregation]
        public virtual Folder Parent
        {
            get
            {
                return parentFolder;
            }
            set
            {
                parentFolder = value;
            }
        }

        #endregion

        /// <summary>
        /// Folders, Models and DataItems are filtered live views over Items. Their setters replace
        /// every item of that type.
        /// </summary>
        public virtual IEnumerable<Folder> Folders
        {
            get
            {   
                return Items.OfType<Folder>();
            }
            set
            {
                SetItemsOfType(value, typeof(Folder));
            }
        }

        public virtual IEnumerable<IModel> Models
        {
            get
            {
                return Items.OfType<IModel>();
            }
            set
            {
                SetItemsOfType(value, typeof(IModel));
            }
        }

        public virtual IEnumerable<IDataItem> DataItems
        {
            get
            {
                return Items.OfType<IDataItem>();
            }
            set
            {
                SetItemsOfType(value, typeof(IDataItem));
            }
        }

        private void SetItemsOfType(IEnumerable value, Type t)
        {
            // The matches are copied to a list first because removing from Items while enumerating
            // it would invalidate the enumeration.
            List<IProjectItem> itemsOfType = Items.Where(i => t.IsAssignableFrom(i.GetType())).ToList();
            // Removed items are dropped and the new ones appended at the end, so order changes.
            // For example, [F1, M1, F2] with Folders set to [F3] becomes [M1, F3].
            foreach (var itemToRemove in itemsOfType)
            {
                Items.Remove(itemToRemove);
            }

            foreach (var item in value)
            {
                // Each add and remove goes through Items, so the change events and owner fixing
                // above run per item.
                Items.Add((IProjectItem)item);
            }
        }

        /// <summary>
        /// Depth-first search that returns the folder directly holding the item, or null if none
        /// does. Items are matched by reference. With root containing A, where A contains x, the
        /// root call returns A.
        /// </summary>
        public virtual Folder GetChildFolderContaining(object item)
        {
            foreach (var projectItem in Items)
            {
                if (projectItem == item)
                {
                    return this;
                }
                
                var childFolder = projectItem as Folder;
                Folder childFolderContaining;
                if (childFolder != null && (childFolderContaining = childFolder.GetChildFolderContaining(item)) != null)
                {
                    return childFolderContaining;
                }
            }

            return null;
        }

        public virtual IEnumerable<object> GetDirectChildren()
        {
            return Items.Cast<object>();
        }

        public virtual IProjectItem this[string name]
        {
            get
            {
                // First throws InvalidOperationException when no item has that name; with
                // duplicate names the first one wins.
                return Items.First(i => i.Name == name);
            }
            set
            {
                var index = Items.IndexOf(Items.First(i => i.Name == name));
                // For a data item, the setter changes the wrapped Value instead of swapping the
                // list entry. The new value's runtime type must exactly equal ValueType, so a
                // subclass is rejected.
                if (Items[index] is IDataItem)
                {
                    var item = (IDataItem)Items[index];

                    if (value == null)
                    {
                        item.Value = null;
                    }
                    else
                    {
                        if(item.ValueType != value.GetType())
                            throw new NotSupportedException(string.Format(Resources.Folder_this_Type_of_item_to_set_is_incorrect__should_be__0__but_was__1_, item.ValueType, value.GetType()));
                        item.Value = value;
                    }
                    return;
                }

                // Any other item is replaced only by one of the exact same runtime type. Replacing
                // the entry raises Replace, so FixOwner claims the new item.
                if (Items[index].GetType() == value.GetType())
                {
                    Items[index] = value;
                    return;
                }
                throw new NotSupportedException(string.Format(Resources.Folder_this_Invalid_value___0_, value));
            }
        }

        /// <summary>
        /// Goes through Add one by one, so the null check and wrapping apply to each element.
        /// </summary>
        public virtual void AddRange(IEnumerable<object> enumerable)
        {
            foreach (var o in enumerable)
            {
                Add(o);
            }
        }

        public virtual void Add(object o)
        {
            if(o == null)
                throw new ArgumentException(Resources.Folder_Add_Can_not_add_null_object_to_project_folder);

            if (o is IProjectItem)
            {
                Items.Add((IProjectItem) o);
                return;
            }

            //otherwise wrap to a data item
            Items.Add(new DataItem(o));
        }

        /// <summary>
        /// Checks direct children only, by the Items list's own equality. A raw object that Add
        /// wrapped in a DataItem is therefore reported as not contained.
        /// </summary>
        public virtual bool Contains(object item)
        {
            if (!(item is IProjectItem))
            {
                return false; //we only take items assignable from project item
            }

            return Items.Contains((IProjectItem)item);
        }

        public virtual Folder DeepClone()
        {
            // The clone is built with no Parent; the caller decides where it goes.
            var result = new Folder
            {
                Name = Name
            };

            foreach (var item in Items)
            {
                // Each clone is added through Items, so it gets this new folder as owner or
                // parent.
                result.Items.Add((IProjectItem)item.DeepClone());
            }

            //prevent clearoutput to fire prior to relinking (the input can be empty for a while in spatial operation case)

            result.Models.ForEach(m => m.SuspendClearOutputOnInputChange = true);
            
            // Called on the clone with the source folder as the argument. Models keep output
            // clearing suspended until this returns.
            result.RelinkInternalDataItemLinks(this);

            result.Models.ForEach(m => m.SuspendClearOutputOnInputChange = false);

            return result;
        }

        object IDeepCloneable.DeepClone()
        {
            return DeepClone();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Only direct items implementing IDisposable are disposed. The list itself is left as it
        /// was.
        /// </summary>
        public virtual void Dispose()
        {
            Items.OfType<IDisposable>().ForEach(item => item.Dispose());
        }

        #region IDataItemOwner Members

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

        #endregion

        /// <summary>
        /// Renaming is never restricted by this folder.
        /// </summary>
        public virtual bool CanRename(IDataItem item)
        {
            return true;
        }

        public virtual bool CanRemove(IDataItem item)
        {
            // Removal is allowed only while the folder is not read-only. Changing ReadOnly has no
            // other effect in this class.
            return !ReadOnly;
        }

        public virtual bool CanCopy(IDataItem item)
        {
            // The constant is always true, so the result depends only on item being non-null and
            // its Value implementing ICloneable.
            const bool canCopy = true;

            if (item == null)
            {
                return false;
            }

            var cloneAble = item.Value as ICloneable;

            return canCopy && cloneAble != null;
        }

        /// <summary>
        /// These four events carry both this folder's own list changes and child changes bubbled up
        /// through it.
        /// </summary>
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        public virtual event NotifyCollectionChangingEventHandler CollectionChanging;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual event PropertyChangingEventHandler PropertyChanging;
    }
}
