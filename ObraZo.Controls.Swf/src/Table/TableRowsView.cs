using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// The rows of a list as a <see cref="TableView"/> shows them, and what its grid is bound to:
    /// the list's objects in the list's order or sorted by one property (the list itself is not
    /// changed), then optionally a new-row line. Edits and removals go through to the list;
    /// setting a value in the new-row line adds an object to the list (AddNew, the value, EndNew).
    /// The list's changes come back as ListChanged with the rows' places in this view.
    /// </summary>
    /// <remarks>
    /// The grid's own new-row line is not used: Mono's DataGridView (6.8) loses the new object and
    /// fails when the current cell leaves a new row of a bound grid.
    /// </remarks>
    internal sealed class TableRowsView : IBindingList, ITypedList, IDisposable
    {
        private readonly IList source;
        private readonly IBindingList bindingSource;
        private List<int> map;
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;
        private bool showNewRow;
        private bool addingRow;
        private bool changedWhileAdding;
        private int addedIndex = -1;
        private int settingValue;
        private bool resetDeferred;
        private readonly Control owner;

        /// <param name="source">The list shown.</param>
        /// <param name="owner">The control whose thread the grid runs on. A change of the list
        /// told on another thread is told again on that thread (as a reset); a reset caused by a
        /// value the grid is setting is told after the grid has finished, as the grid fails when
        /// its rows are made again in the middle of an edit.</param>
        public TableRowsView(IList source, Control owner)
        {
            this.source = source;
            this.owner = owner;
            bindingSource = source as IBindingList;
            if (bindingSource != null)
            {
                bindingSource.ListChanged += SourceListChanged;
            }
            map = CreateMap();
        }

        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Raised when the properties of the list's objects changed (columns may have to change).
        /// </summary>
        public event EventHandler ItemPropertiesChanged;

        public IList Source
        {
            get { return source; }
        }

        /// <summary>
        /// Whether the list can make new objects (it is an IBindingList that allows new ones).
        /// </summary>
        public bool CanAddRows
        {
            get { return bindingSource != null && bindingSource.AllowNew; }
        }

        /// <summary>
        /// Whether the view ends with a new-row line.
        /// </summary>
        public bool ShowNewRow
        {
            get { return showNewRow; }
            set
            {
                if (showNewRow == value)
                {
                    return;
                }
                showNewRow = value;
                OnListChanged(new ListChangedEventArgs(value ? ListChangedType.ItemAdded : ListChangedType.ItemDeleted, map.Count));
            }
        }

        public int Count
        {
            get { return map.Count + (showNewRow ? 1 : 0); }
        }

        public object this[int index]
        {
            get { return index == map.Count && showNewRow ? NewRowPlaceholder.Instance : source[map[index]]; }
            set
            {
                if (index >= map.Count)
                {
                    throw new NotSupportedException("The new-row line has no object.");
                }
                source[map[index]] = value;
            }
        }

        public bool IsSorted
        {
            get { return sortProperty != null; }
        }

        public PropertyDescriptor SortProperty
        {
            get { return sortProperty; }
        }

        public ListSortDirection SortDirection
        {
            get { return sortDirection; }
        }

        public bool IsNewRow(int viewIndex)
        {
            return showNewRow && viewIndex == map.Count;
        }

        /// <summary>
        /// The index in the list of the row at a place in the view; -1 for the new-row line or
        /// outside the view.
        /// </summary>
        public int GetSourceIndex(int viewIndex)
        {
            return viewIndex >= 0 && viewIndex < map.Count ? map[viewIndex] : -1;
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            var wrapped = property as TableRowPropertyDescriptor;
            sortProperty = wrapped != null ? wrapped.Property : property;
            sortDirection = direction;
            Refresh();
        }

        public void RemoveSort()
        {
            sortProperty = null;
            Refresh();
        }

        /// <summary>
        /// Reads the list again (for lists that do not tell their changes) and tells a reset.
        /// </summary>
        public void Refresh()
        {
            map = CreateMap();
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Sets a value that the grid sets in a row: in the object, or for the new-row line in a
        /// new object (<see cref="AddRow"/>).
        /// </summary>
        public void SetValue(PropertyDescriptor property, object component, object value)
        {
            settingValue++;
            try
            {
                if (component is NewRowPlaceholder)
                {
                    AddRow(property, value);
                }
                else
                {
                    property.SetValue(component, value);
                    if (IsSorted)
                    {
                        // A list that does not tell changes of its objects (BindingList of
                        // objects without PropertyChanged) still has the row sorted anew.
                        var newMap = CreateMap();
                        if (!newMap.SequenceEqual(map))
                        {
                            map = newMap;
                            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
                        }
                    }
                }
            }
            finally
            {
                settingValue--;
                if (settingValue == 0 && resetDeferred)
                {
                    resetDeferred = false;
                    Post(Refresh);
                }
            }
        }

        /// <summary>
        /// Adds an object to the list with one property set: a value typed into the new-row line.
        /// When the object refuses the value, it is not added and the exception goes on.
        /// </summary>
        public void AddRow(PropertyDescriptor property, object value)
        {
            if (!CanAddRows)
            {
                throw new NotSupportedException("Rows cannot be added to this data.");
            }

            var added = false;
            addingRow = true;
            changedWhileAdding = false;
            addedIndex = -1;
            try
            {
                var item = bindingSource.AddNew();
                var index = addedIndex >= 0 ? addedIndex : source.IndexOf(item);
                var cancelAddNew = source as ICancelAddNew;
                try
                {
                    property.SetValue(item, value);
                }
                catch (Exception)
                {
                    if (cancelAddNew != null)
                    {
                        cancelAddNew.CancelNew(index);
                    }
                    else if (index >= 0 && index < source.Count)
                    {
                        source.RemoveAt(index);
                    }
                    throw;
                }
                if (cancelAddNew != null)
                {
                    cancelAddNew.EndNew(index);
                }
                addedIndex = index;
                added = true;
            }
            finally
            {
                addingRow = false;
                map = CreateMap();
                var viewIndex = added && !changedWhileAdding ? map.IndexOf(addedIndex) : -1;
                if (added)
                {
                    // One row more; where it went is told by a reset when that is not known.
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, viewIndex >= 0 ? viewIndex : map.Count - 1));
                }
                if (changedWhileAdding || (added && viewIndex < 0))
                {
                    OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
                }
            }
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= map.Count)
            {
                throw new ArgumentOutOfRangeException("index", "Not a row of the data.");
            }
            source.RemoveAt(map[index]);
            if (bindingSource == null)
            {
                Refresh();
            }
        }

        public int IndexOf(object value)
        {
            if (value is NewRowPlaceholder)
            {
                return showNewRow ? map.Count : -1;
            }
            var index = source.IndexOf(value);
            return index < 0 ? -1 : map.IndexOf(index);
        }

        public bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        public void Dispose()
        {
            if (bindingSource != null)
            {
                bindingSource.ListChanged -= SourceListChanged;
            }
        }

        private List<int> CreateMap()
        {
            IEnumerable<int> indices = Enumerable.Range(0, source.Count);
            if (sortProperty != null)
            {
                var keys = indices.Select(i => new { Index = i, Key = GetKey(i) }).ToList();
                var comparer = Comparer<object>.Create(CompareKeys);
                // OrderBy is stable: equal keys keep the list's order.
                indices = (sortDirection == ListSortDirection.Ascending
                               ? keys.OrderBy(k => k.Key, comparer)
                               : keys.OrderByDescending(k => k.Key, comparer)).Select(k => k.Index);
            }
            return indices.ToList();
        }

        private object GetKey(int sourceIndex)
        {
            try
            {
                return sortProperty.GetValue(source[sourceIndex]);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int CompareKeys(object a, object b)
        {
            if (a == null || a is DBNull)
            {
                return b == null || b is DBNull ? 0 : -1;
            }
            if (b == null || b is DBNull)
            {
                return 1;
            }
            var comparable = a as IComparable;
            if (comparable != null && a.GetType() == b.GetType())
            {
                return comparable.CompareTo(b);
            }
            return string.CompareOrdinal(a.ToString(), b.ToString());
        }

        /// <summary>
        /// Runs the action on the next pass of the owner's message loop (at once when it has no
        /// window).
        /// </summary>
        private void Post(Action action)
        {
            if (owner.IsHandleCreated && !owner.IsDisposed)
            {
                try
                {
                    owner.BeginInvoke(action);
                    return;
                }
                catch (InvalidOperationException)
                {
                    // The window went away meanwhile.
                }
            }
            action();
        }

        private void SourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (owner.InvokeRequired)
            {
                // Changed on another thread: the grid reads the list again on its own thread.
                Post(Refresh);
                return;
            }
            if (addingRow)
            {
                // AddRow tells the outcome once it is done.
                if (e.ListChangedType == ListChangedType.ItemAdded && addedIndex < 0)
                {
                    addedIndex = e.NewIndex;
                }
                else if (e.ListChangedType != ListChangedType.ItemChanged && e.ListChangedType != ListChangedType.ItemDeleted)
                {
                    changedWhileAdding = true;
                }
                return;
            }

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    ItemAdded(e.NewIndex);
                    break;
                case ListChangedType.ItemDeleted:
                    ItemDeleted(e.NewIndex);
                    break;
                case ListChangedType.ItemChanged:
                    ItemChanged(e);
                    break;
                case ListChangedType.PropertyDescriptorAdded:
                case ListChangedType.PropertyDescriptorDeleted:
                case ListChangedType.PropertyDescriptorChanged:
                    var handler = ItemPropertiesChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                    break;
                default:
                    Refresh();
                    break;
            }
        }

        private void ItemAdded(int sourceIndex)
        {
            var shifted = map.Select(i => i >= sourceIndex ? i + 1 : i).ToList();
            map = CreateMap();
            var viewIndex = map.IndexOf(sourceIndex);
            if (viewIndex >= 0)
            {
                shifted.Insert(viewIndex, sourceIndex);
            }
            OnListChanged(viewIndex >= 0 && shifted.SequenceEqual(map)
                              ? new ListChangedEventArgs(ListChangedType.ItemAdded, viewIndex)
                              : new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void ItemDeleted(int sourceIndex)
        {
            var viewIndex = map.IndexOf(sourceIndex);
            var shifted = map.Where(i => i != sourceIndex).Select(i => i > sourceIndex ? i - 1 : i).ToList();
            map = CreateMap();
            OnListChanged(viewIndex >= 0 && shifted.SequenceEqual(map)
                              ? new ListChangedEventArgs(ListChangedType.ItemDeleted, viewIndex)
                              : new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void ItemChanged(ListChangedEventArgs e)
        {
            var newMap = CreateMap();
            if (newMap.SequenceEqual(map))
            {
                var viewIndex = map.IndexOf(e.NewIndex);
                OnListChanged(viewIndex >= 0
                                  ? new ListChangedEventArgs(ListChangedType.ItemChanged, viewIndex, e.PropertyDescriptor)
                                  : new ListChangedEventArgs(ListChangedType.Reset, -1));
                return;
            }
            // A sorted row moved.
            map = newMap;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void OnListChanged(ListChangedEventArgs e)
        {
            if (settingValue > 0 && e.ListChangedType == ListChangedType.Reset)
            {
                resetDeferred = true;
                return;
            }
            var handler = ListChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IBindingList, ITypedList

        bool IBindingList.AllowNew
        {
            // New rows come through the new-row line of this view, not the grid's.
            get { return false; }
        }

        public bool AllowEdit
        {
            get { return bindingSource != null ? bindingSource.AllowEdit : !source.IsReadOnly; }
        }

        public bool AllowRemove
        {
            get { return bindingSource != null ? bindingSource.AllowRemove : !source.IsReadOnly && !source.IsFixedSize; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return source.IsReadOnly; }
        }

        bool IList.IsFixedSize
        {
            get { return source.IsFixedSize; }
        }

        object ICollection.SyncRoot
        {
            get { return source.SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException("Rows are added through the new-row line.");
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            var index = source.Add(value);
            if (bindingSource == null)
            {
                Refresh();
            }
            return index < 0 ? -1 : map.IndexOf(index);
        }

        void IList.Insert(int index, object value)
        {
            source.Insert(index < map.Count ? map[index] : source.Count, value);
            if (bindingSource == null)
            {
                Refresh();
            }
        }

        void IList.Remove(object value)
        {
            var index = IndexOf(value);
            if (index >= 0 && index < map.Count)
            {
                RemoveAt(index);
            }
        }

        void IList.Clear()
        {
            source.Clear();
            if (bindingSource == null)
            {
                Refresh();
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (var i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index++);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Enumerable.Range(0, Count).Select(i => this[i]).ToList().GetEnumerator();
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            var properties = ListBindingHelper.GetListItemProperties(source, listAccessors);
            if (listAccessors != null && listAccessors.Length > 0)
            {
                return properties;
            }
            return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>()
                                                              .Select(p => (PropertyDescriptor)new TableRowPropertyDescriptor(p, this))
                                                              .ToArray(), true);
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return ListBindingHelper.GetListName(source, listAccessors);
        }

        #endregion
    }
}
