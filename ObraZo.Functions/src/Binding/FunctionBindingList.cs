using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using ObraZo.Functions.Filters;

namespace ObraZo.Functions.Binding
{
    /// <summary>
    /// The rows of a function of one argument as a bindable list (for a table): one row per
    /// argument value, in the argument's (ascending) order; column 0 is the argument, columns 1..
    /// the components. Editing a cell sets the value in the function, a new row adds an argument
    /// value, removing a row removes one. Every change of the function's values (its
    /// PropertyChanged) raises ListChanged, through <see cref="SynchronizeInvoke"/> when that is
    /// set and the change comes from another thread.
    /// </summary>
    /// <remarks>
    /// A new row (<see cref="AddNew"/>) is held by the list until it is committed
    /// (<see cref="ICancelAddNew.EndNew"/>, or the next AddNew) and only then put into the
    /// function; its argument value starts one step past the last one.
    /// </remarks>
    public class FunctionBindingList : IBindingList, ITypedList, ICancelAddNew
    {
        private readonly List<FunctionBindingListRow> rows = new List<FunctionBindingListRow>();
        private IFunction function;
        private FunctionBindingListPropertyDescriptor[] descriptors = new FunctionBindingListPropertyDescriptor[0];
        private object[] newRowValues;
        private int changingFunction;
        private int changePosted;

        public FunctionBindingList(IFunction function)
        {
            Function = function;
        }

        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// The function shown; it has at most one argument. Setting it drops a new row that was
        /// not committed.
        /// </summary>
        public IFunction Function
        {
            get { return function; }
            set
            {
                if (value != null && value.Arguments.Count > 1)
                {
                    throw new NotSupportedException(string.Format(
                        "Function '{0}' has {1} arguments; a binding list shows functions of one argument.",
                        value.Name, value.Arguments.Count));
                }
                if (function != null)
                {
                    function.PropertyChanged -= FunctionPropertyChanged;
                }
                function = value;
                newRowValues = null;
                if (function != null)
                {
                    function.PropertyChanged += FunctionPropertyChanged;
                }
                if (RefreshDescriptors())
                {
                    OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
                }
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        /// <summary>
        /// The object (usually the control showing the list) through which ListChanged is raised
        /// when the function changes on another thread; may be null.
        /// </summary>
        public ISynchronizeInvoke SynchronizeInvoke { get; set; }

        public int Count
        {
            get { return FunctionRowCount + (newRowValues != null ? 1 : 0); }
        }

        /// <summary>
        /// The row at an index. An index past the last row gives a row that reads no values
        /// (null), so that a control that has not yet been told of a change made on another
        /// thread still reads safely.
        /// </summary>
        public FunctionBindingListRow this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return RowAt(index);
            }
        }

        /// <summary>
        /// Whether new rows can be added: the function has one argument.
        /// </summary>
        public bool AllowNew
        {
            get { return function != null && function.Arguments.Count == 1; }
        }

        public bool AllowEdit
        {
            get { return function != null; }
        }

        public bool AllowRemove
        {
            get { return AllowNew; }
        }

        /// <summary>
        /// Starts a new row after the last one (see the class remarks); a previous new row is
        /// committed first.
        /// </summary>
        public FunctionBindingListRow AddNew()
        {
            if (!AllowNew)
            {
                throw new NotSupportedException("Rows can only be added to a function of one argument.");
            }
            if (newRowValues != null)
            {
                CommitNewRow();
            }

            var values = new object[ColumnCount];
            values[0] = NextArgumentValue();
            for (var column = 1; column < values.Length; column++)
            {
                values[column] = DefaultValue(ValueTypeOf(VariableAt(column)));
            }
            newRowValues = values;

            var index = FunctionRowCount;
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            return RowAt(index);
        }

        /// <summary>
        /// Removes the row: its argument value and the component values there.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (newRowValues != null && index == FunctionRowCount)
            {
                CancelNewRow();
                return;
            }
            if (!AllowRemove)
            {
                throw new NotSupportedException("Rows can only be removed from a function of one argument.");
            }
            if (index < 0 || index >= FunctionRowCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var table = ReadAllValues();
            foreach (var column in table)
            {
                column.RemoveAt(index);
            }
            ChangeFunction(() => WriteAllValues(table));
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        /// <summary>
        /// Removes all argument values, and so all rows.
        /// </summary>
        public void Clear()
        {
            newRowValues = null;
            if (function != null)
            {
                ChangeFunction(() => function.Clear());
            }
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public int IndexOf(FunctionBindingListRow row)
        {
            return row != null && row.Index < Count && row.Index < rows.Count && rows[row.Index] == row ? row.Index : -1;
        }

        public IEnumerator<FunctionBindingListRow> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return RowAt(i);
            }
        }

        public override string ToString()
        {
            return function == null ? "(no function)" : function.Name;
        }

        /// <summary>
        /// The value in a cell; null outside the function's values.
        /// </summary>
        internal object GetValue(int row, int column)
        {
            if (newRowValues != null && row == FunctionRowCount)
            {
                return column < newRowValues.Length ? newRowValues[column] : null;
            }
            if (function == null || column >= ColumnCount)
            {
                return null;
            }
            var values = VariableAt(column).Values;
            return row < values.Count ? values[row] : null;
        }

        /// <summary>
        /// Sets the value in a cell, through the function. An argument value is refused (with an
        /// ArgumentException) when another row has it already; a row whose argument value moves
        /// past a neighbour is moved to keep the argument ascending.
        /// </summary>
        internal void SetValue(int row, int column, object value)
        {
            if (function == null || column >= ColumnCount)
            {
                throw new InvalidOperationException("The list shows no function with this column.");
            }
            var variable = VariableAt(column);
            var newValue = ConvertValue(value, ValueTypeOf(variable), variable.Name);
            var isArgument = column < function.Arguments.Count;

            if (newRowValues != null && row == FunctionRowCount)
            {
                if (isArgument)
                {
                    CheckArgumentValueIsNew(variable, newValue, -1);
                }
                newRowValues[column] = newValue;
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, row));
                return;
            }
            if (row < 0 || row >= FunctionRowCount)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            var argument = function.Arguments[0];
            if (!isArgument)
            {
                ChangeFunction(() => variable.SetValues(new[] { newValue }, new VariableIndexFilter(argument, row)));
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, row));
                return;
            }

            var argumentValues = argument.Values;
            if (Equals(argumentValues[row], newValue))
            {
                return;
            }
            CheckArgumentValueIsNew(argument, newValue, row);

            var staysInPlace = (row == 0 || Compare(argumentValues[row - 1], newValue) < 0) &&
                               (row == argumentValues.Count - 1 || Compare(newValue, argumentValues[row + 1]) < 0);
            if (staysInPlace)
            {
                ChangeFunction(() => argument.SetValues(new[] { newValue }, new VariableIndexFilter(argument, row)));
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, row));
                return;
            }

            // The row moves: the function has no call that moves one argument value with its
            // component values, so all values are written again in the new order.
            var table = ReadAllValues();
            var rowValues = table.Select(c => c[row]).ToArray();
            rowValues[0] = newValue;
            foreach (var c in table)
            {
                c.RemoveAt(row);
            }
            var position = table[0].Count(v => Compare(v, newValue) < 0);
            for (var c = 0; c < table.Length; c++)
            {
                table[c].Insert(position, rowValues[c]);
            }
            ChangeFunction(() => WriteAllValues(table));
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private int FunctionRowCount
        {
            get { return function != null && function.Arguments.Count == 1 ? function.Arguments[0].Values.Count : 0; }
        }

        private int ColumnCount
        {
            get { return function == null ? 0 : function.Arguments.Count + function.Components.Count; }
        }

        private IVariable VariableAt(int column)
        {
            var argumentCount = function.Arguments.Count;
            return column < argumentCount ? function.Arguments[column] : function.Components[column - argumentCount];
        }

        private FunctionBindingListRow RowAt(int index)
        {
            while (rows.Count <= index)
            {
                rows.Add(new FunctionBindingListRow(this, rows.Count));
            }
            return rows[index];
        }

        private void CommitNewRow()
        {
            var values = newRowValues;
            newRowValues = null;
            var oldIndex = FunctionRowCount;
            var argument = function.Arguments[0];
            var argumentValue = values[0];
            var newIndex = -1;

            ChangeFunction(() =>
            {
                if (function.Components.Count > 0)
                {
                    // The indexer puts a new argument value in at its place in the order.
                    function[argumentValue] = values[1];
                }
                else
                {
                    argument.SetValues(argument.Values.Cast<object>().Concat(new[] { argumentValue })
                                               .OrderBy(v => v, Comparer<object>.Create(Compare)).ToList());
                }
                newIndex = argument.Values.IndexOf(argumentValue);
                for (var column = 2; column < values.Length; column++)
                {
                    VariableAt(column).SetValues(new[] { values[column] }, new VariableIndexFilter(argument, newIndex));
                }
            });

            OnListChanged(newIndex == oldIndex && FunctionRowCount == oldIndex + 1
                              ? new ListChangedEventArgs(ListChangedType.ItemChanged, newIndex)
                              : new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void CancelNewRow()
        {
            var index = FunctionRowCount;
            newRowValues = null;
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        /// <summary>
        /// The values of all columns, one list per column (argument first).
        /// </summary>
        private List<object>[] ReadAllValues()
        {
            return Enumerable.Range(0, ColumnCount)
                             .Select(c => VariableAt(c).Values.Cast<object>().ToList())
                             .ToArray();
        }

        /// <summary>
        /// Replaces all values: the argument's first (which reshapes the components), then each
        /// component's.
        /// </summary>
        private void WriteAllValues(List<object>[] table)
        {
            for (var column = 0; column < table.Length; column++)
            {
                VariableAt(column).SetValues(table[column]);
            }
        }

        /// <summary>
        /// Changes the function without reacting to its PropertyChanged: the caller raises the
        /// one ListChanged that fits the change.
        /// </summary>
        private void ChangeFunction(Action change)
        {
            changingFunction++;
            try
            {
                change();
            }
            finally
            {
                changingFunction--;
            }
        }

        private void CheckArgumentValueIsNew(IVariable argument, object value, int row)
        {
            var index = function.Arguments.Count == 0 ? -1 : argument.Values.IndexOf(value);
            if (index >= 0 && index != row)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    "{0} {1} is already in the table.", argument.Name, value));
            }
        }

        /// <summary>
        /// One step past the last argument value (the last step, or 1 for a single value; a day
        /// for dates), unique; the type's default value for an empty argument or a type that has
        /// no steps.
        /// </summary>
        private object NextArgumentValue()
        {
            var argument = function.Arguments[0];
            var type = ValueTypeOf(argument);
            var values = argument.Values;
            var count = values.Count;
            if (count == 0)
            {
                return DefaultValue(type);
            }

            var last = values[count - 1];
            if (last is DateTime)
            {
                var step = count > 1 ? (DateTime)last - (DateTime)values[count - 2] : TimeSpan.Zero;
                return (DateTime)last + (step > TimeSpan.Zero ? step : TimeSpan.FromDays(1));
            }
            if (IsNumeric(type))
            {
                var lastNumber = Convert.ToDouble(last, CultureInfo.InvariantCulture);
                var step = count > 1 ? lastNumber - Convert.ToDouble(values[count - 2], CultureInfo.InvariantCulture) : 1.0;
                if (!(step > 0))
                {
                    step = 1.0;
                }
                return Convert.ChangeType(lastNumber + step, type, CultureInfo.InvariantCulture);
            }
            return DefaultValue(type);
        }

        private void FunctionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (changingFunction > 0)
            {
                return;
            }

            var synchronizeInvoke = SynchronizeInvoke;
            if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
            {
                // Changes from another thread are told once, on the control's thread, however
                // many came before it got there.
                if (Interlocked.Exchange(ref changePosted, 1) == 0)
                {
                    try
                    {
                        synchronizeInvoke.BeginInvoke(new Action(FunctionChanged), null);
                    }
                    catch (InvalidOperationException)
                    {
                        // The control has no window (any more): nobody to tell.
                        changePosted = 0;
                    }
                }
                return;
            }
            FunctionChanged();
        }

        private void FunctionChanged()
        {
            changePosted = 0;
            if (RefreshDescriptors())
            {
                RaiseListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
            }
            RaiseListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private void OnListChanged(ListChangedEventArgs e)
        {
            var synchronizeInvoke = SynchronizeInvoke;
            if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
            {
                try
                {
                    synchronizeInvoke.BeginInvoke(new Action<ListChangedEventArgs>(RaiseListChanged), new object[] { e });
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            RaiseListChanged(e);
        }

        private void RaiseListChanged(ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.Reset && rows.Count > Count)
            {
                rows.RemoveRange(Count, rows.Count - Count);
            }
            var handler = ListChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Makes the column descriptors fit the function; true when they changed.
        /// </summary>
        private bool RefreshDescriptors()
        {
            var newDescriptors = new FunctionBindingListPropertyDescriptor[ColumnCount];
            var names = new HashSet<string>();
            for (var column = 0; column < newDescriptors.Length; column++)
            {
                var variable = VariableAt(column);
                var name = string.IsNullOrEmpty(variable.Name) ? "Column" + column : variable.Name;
                while (!names.Add(name))
                {
                    name += "_" + column;
                }
                var symbol = variable.Unit != null ? variable.Unit.Symbol : null;
                var caption = string.IsNullOrEmpty(symbol) ? name : string.Format("{0} [{1}]", name, symbol);
                newDescriptors[column] = new FunctionBindingListPropertyDescriptor(name, caption, ValueTypeOf(variable), column);
            }

            var changed = newDescriptors.Length != descriptors.Length ||
                          newDescriptors.Where((d, i) => !d.SameAs(descriptors[i])).Any();
            if (changed)
            {
                descriptors = newDescriptors;
            }
            return changed;
        }

        private static Type ValueTypeOf(IVariable variable)
        {
            return variable.ValueType ?? typeof(object);
        }

        private static object DefaultValue(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        private static int Compare(object a, object b)
        {
            return Comparer.Default.Compare(a, b);
        }

        /// <summary>
        /// The value as the variable's type: as it is, or converted (text through the type's
        /// converter in the current culture).
        /// </summary>
        private static object ConvertValue(object value, Type type, string name)
        {
            if (value == null || value is DBNull)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    throw new ArgumentException(string.Format("{0} needs a value.", name));
                }
                return null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var text = value as string;
            if (text != null)
            {
                var converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromString(null, CultureInfo.CurrentCulture, text.Trim());
                }
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        #region IBindingList, ITypedList, ICancelAddNew

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException("Rows are not replaced; set their values."); }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return function == null; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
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
            get { return false; }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException("Rows are added with AddNew.");
        }

        bool IList.Contains(object value)
        {
            return IndexOf(value as FunctionBindingListRow) >= 0;
        }

        int IList.IndexOf(object value)
        {
            return IndexOf(value as FunctionBindingListRow);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException("Rows are added with AddNew; their order is the argument's.");
        }

        void IList.Remove(object value)
        {
            var index = IndexOf(value as FunctionBindingListRow);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var row in this)
            {
                array.SetValue(row, index++);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        object IBindingList.AddNew()
        {
            return AddNew();
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException("The rows are in the order of the argument.");
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException("The rows are in the order of the argument.");
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void ICancelAddNew.CancelNew(int itemIndex)
        {
            if (newRowValues != null && itemIndex == FunctionRowCount)
            {
                CancelNewRow();
            }
        }

        void ICancelAddNew.EndNew(int itemIndex)
        {
            if (newRowValues != null && itemIndex == FunctionRowCount)
            {
                CommitNewRow();
            }
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors != null && listAccessors.Length > 0)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[0], true);
            }
            RefreshDescriptors();
            return new PropertyDescriptorCollection(descriptors.Cast<PropertyDescriptor>().ToArray(), true);
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return function == null ? "" : function.Name;
        }

        #endregion
    }
}
