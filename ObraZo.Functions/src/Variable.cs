/*
 * Variable<T> keeps its values in one MultiDimensionalArray<T> with one dimension per argument, or
 * a single dimension when it has no arguments. The array is made on first read, from the Store
 * when one is set or else filled with defaults in the current shape. Reads and writes with filters
 * first turn the filters into index lists per dimension (Select), then use Remap to move between
 * the full array and the selection. Changes to the arguments rebuild the array with Remap, mapping
 * each new index to the old index to copy from, or to null for a default value. Each change to the
 * values is reported both as a values-changed event and as PropertyChanged for "Values".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Units;
using ObraZo.Utils.Collections;

namespace ObraZo.Functions
{
    /// <summary>
    /// A variable that holds its values: with no arguments a list of values (an argument of a
    /// function), otherwise one value for each combination of its arguments' values, kept in
    /// step as argument values are added, removed or replaced.
    /// </summary>
    public class Variable<T> : Function, IVariable<T>
    {
        /// <summary>
        /// Null until the first read of Values, and set back to null when Store changes, so the
        /// next read loads the values again.
        /// </summary>
        private MultiDimensionalArray<T> values;

        public Variable() : this(null)
        {
        }

        public Variable(string name) : this(name, null)
        {
        }

        public Variable(string name, IUnit unit) : base(name)
        {
            Unit = unit;
            ValueType = typeof(T);
            IsEditable = true;
            InterpolationType = InterpolationType.Linear;
        }

        public IUnit Unit { get; set; }

        public Type ValueType { get; set; }

        public object MinValidValue { get; set; }

        public object NoDataValue { get; set; }

        public bool IsEditable { get; set; }

        public InterpolationType InterpolationType { get; set; }

        public ExtrapolationType ExtrapolationType { get; set; }

        public IMultiDimensionalArray<T> Values
        {
            get
            {
                if (values == null)
                {
                    // Without a store, a variable with no arguments starts empty (shape {0}), and
                    // one with arguments starts with a default value at every combination of
                    // argument values.
                    values = Store != null
                                 ? (MultiDimensionalArray<T>)Store.GetVariableValues(this)
                                 : new MultiDimensionalArray<T>().Remap(ShapeOf(0), index => null);
                }
                return values;
            }
            set
            {
                // Null is treated as an empty sequence. With no arguments the shape is the item
                // count; with arguments it is the arguments' value counts, whatever the item
                // count.
                var items = value ?? Enumerable.Empty<T>();
                values = new MultiDimensionalArray<T>(items, ShapeOf(items.Count()));
                OnValuesChanged(NotifyCollectionChangeAction.Replace, -1);
            }
        }

        IMultiDimensionalArray IVariable.Values
        {
            get { return Values; }
            set { Values = (IMultiDimensionalArray<T>)value; }
        }

        public override IFunctionStore Store
        {
            get { return base.Store; }
            set
            {
                base.Store = value;
                // Dropping the cached array makes the next read of Values fetch this variable's
                // values from the new store.
                values = null;
            }
        }

        public override IMultiDimensionalArray GetValues(params IVariableFilter[] filters)
        {
            return GetValues<T>(filters);
        }

        /// <summary>
        /// The values at the argument values that the filters select (filters on other
        /// variables are ignored), in the shape of the selection.
        /// </summary>
        public override IMultiDimensionalArray<TValue> GetValues<TValue>(params IVariableFilter[] filters)
        {
            // For example, on a 3×4 variable, an index filter for index 2 of the first argument
            // gives [[2],[0,1,2,3]].
            var selection = Select(filters);
            // The result has one entry per selected index in each dimension; new index (0,j) in
            // the example above maps to old index (2,j), giving a 1×4 result.
            var selected = ((MultiDimensionalArray<T>)Values).Remap(selection.Select(s => s.Length).ToArray(),
                                        index => index.Select((k, d) => selection[d][k]).ToArray());
            // When T is TValue the remapped array is returned as it is; otherwise each value is
            // converted with Convert.ChangeType.
            return selected as IMultiDimensionalArray<TValue> ??
                   new MultiDimensionalArray<TValue>(selected.Select(v => (TValue)Convert.ChangeType(v, typeof(TValue))), selected.Shape);
        }

        /// <summary>
        /// Replaces all values, or with filters the values at the selected argument values.
        /// </summary>
        public override void SetValues<TValue>(IEnumerable<TValue> newValues, params IVariableFilter[] filters)
        {
            var items = newValues.Select(v => v is T ? (T)(object)v : (T)Convert.ChangeType(v, typeof(T))).ToList();
            if (filters.Length == 0)
            {
                // Without filters every value is replaced through the Values setter, which also
                // raises the notification.
                Values = new MultiDimensionalArray<T>(items, ShapeOf(items.Count));
                return;
            }

            var selection = Select(filters);
            // Reading Values here ensures the values field is filled before the lambda below
            // writes to it.
            var shape = Values.Shape;
            var position = 0;
            ((MultiDimensionalArray<T>)Values).Remap(selection.Select(s => s.Length).ToArray(), index =>
            {
                var old = index.Select((k, d) => selection[d][k]).ToArray();
                // The position is turned into a flat index in the full array's shape, and the
                // value is written there in place.
                values[MultiDimensionalArray<T>.FlatIndex(shape, old)] = items[position++];
                return old;
            });
            OnValuesChanged(NotifyCollectionChangeAction.Replace, -1);
        }

        public override void Clear()
        {
            // Goes through the Values setter, so the values are replaced with an empty sequence
            // and a Replace notification is raised.
            Values = null;
        }

        public override object Clone(bool copyValues = false, bool skipArguments = false, bool skipComponents = false)
        {
            // The true argument lets types with a non-public parameterless constructor be created.
            // Only the properties below, and the values when copyValues is set, are copied here.
            var clone = (Variable<T>)Activator.CreateInstance(GetType(), true);
            clone.Name = Name;
            clone.Attributes = new Dictionary<string, string>(Attributes);
            clone.Unit = Unit;
            clone.ValueType = ValueType;
            clone.MinValidValue = MinValidValue;
            clone.NoDataValue = NoDataValue;
            clone.IsEditable = IsEditable;
            clone.InterpolationType = InterpolationType;
            clone.ExtrapolationType = ExtrapolationType;
            if (copyValues)
            {
                clone.values = new MultiDimensionalArray<T>(Values, Values.Shape);
            }
            return clone;
        }

        internal override InterpolationType Interpolation
        {
            get { return InterpolationType; }
        }

        internal override int IndexOfValue(object value)
        {
            return Values.IndexOf((T)Convert.ChangeType(value, typeof(T)));
        }

        /// <summary>
        /// The index of the value; a value that is not there is put in, in sorted order.
        /// </summary>
        internal override int IndexOfOrInsertValue(object value)
        {
            // The value is converted to T first, so IndexOf compares like with like.
            var item = (T)Convert.ChangeType(value, typeof(T));
            var index = Values.IndexOf(item);
            if (index >= 0)
            {
                return index;
            }
            // The insert position is the count of values less than the new one. For example, with
            // {1,3,5} and 4 that count is 2, giving {1,3,4,5} and a return of 2.
            index = Values.Count(v => Comparer<T>.Default.Compare(v, item) < 0);
            values.Insert(index, item);
            // The array is rebuilt so its shape matches the new count.
            values = new MultiDimensionalArray<T>(values, ShapeOf(values.Count));
            // An Add with the index lets functions that use this variable as an argument add their
            // hyperplane at that same position.
            OnValuesChanged(NotifyCollectionChangeAction.Add, index);
            return index;
        }

        internal override object GetValueAt(int[] index)
        {
            return Values[index];
        }

        internal override void SetValueAt(int[] index, object value)
        {
            Values[index] = (T)Convert.ChangeType(value, typeof(T));
            // The multi-part index is reported as a flat index in the current shape.
            OnValuesChanged(NotifyCollectionChangeAction.Replace, MultiDimensionalArray<T>.FlatIndex(values.Shape, index));
        }

        protected override void OnArgumentsChanged()
        {
            // With nothing loaded there is nothing to keep; the next read builds the array in the
            // current shape.
            if (values == null)
            {
                return;
            }
            // The values are kept only if their count still fills the new shape. For example, 6
            // values fit 2×3 and are reshaped, while a 2×4 shape (8) replaces them all with
            // defaults. No notification is raised here.
            var shape = ShapeOf(values.Count);
            values = shape.Aggregate(1, (a, b) => a * b) == values.Count
                         ? new MultiDimensionalArray<T>(values, shape)
                         : new MultiDimensionalArray<T>().Remap(shape, index => null);
        }

        /// <summary>
        /// Keeps the values in step with an argument: a hyperplane of default values where an
        /// argument value was added, none where one was removed, and the common part when all
        /// were replaced.
        /// </summary>
        protected override void OnArgumentValuesChanged(IVariable argument, FunctionValuesChangingEventArgs e)
        {
            if (values == null)
            {
                return;
            }
            // The dimension that the changed argument occupies.
            var d = Arguments.IndexOf(argument);
            var oldShape = values.Shape;
            // The argument has already changed, so this is the new shape; the count is ignored
            // when there are arguments.
            var shape = ShapeOf(0);
            Func<int[], int[]> toOld;
            if (oldShape.Length != shape.Length)
            {
                // When the number of dimensions changed, no old index can be mapped and every
                // value becomes a default.
                toOld = index => null;
            }
            else if (e.Action == NotifyCollectionChangeAction.Add)
            {
                // For example, an argument with 3 values gets one inserted at 1: new 0→old 0, new
                // 1→default, new 2→old 1, new 3→old 2.
                toOld = index => index[d] == e.Index ? null : Shift(index, d, index[d] > e.Index ? -1 : 0);
            }
            else if (e.Action == NotifyCollectionChangeAction.Remove)
            {
                // For example, an argument with 4 values loses the one at 1: new 0→0, 1→2, 2→3;
                // the removed slice is dropped.
                toOld = index => Shift(index, d, index[d] >= e.Index ? 1 : 0);
            }
            else
            {
                // For any other action, an index is kept only if it lies inside the old shape in
                // every dimension; otherwise it gets a default, so the common part survives a
                // resize.
                toOld = index => index.Where((k, i) => k < oldShape[i]).Count() == index.Length ? index : null;
            }
            values = values.Remap(shape, toOld);
            OnValuesChanged(NotifyCollectionChangeAction.Replace, -1);
        }

        private static int[] Shift(int[] index, int dimension, int offset)
        {
            // Works on a copy, so the index array passed in is left unchanged.
            var shifted = (int[])index.Clone();
            shifted[dimension] += offset;
            return shifted;
        }

        private void OnValuesChanged(NotifyCollectionChangeAction action, int index)
        {
            // Index -1 is passed where the change is not at a single position.
            OnValuesChanged(this, new FunctionValuesChangingEventArgs(action, index));
            OnPropertyChanged("Values");
        }

        /// <summary>
        /// The shape of this variable's values: its arguments' value counts, or the given count
        /// for a variable without arguments.
        /// </summary>
        private int[] ShapeOf(int count)
        {
            // Reading an argument's Values may itself make that argument's array.
            return Arguments == null || Arguments.Count == 0
                       ? new[] { count }
                       : Arguments.Select(a => a.Values.Count).ToArray();
        }

        /// <summary>
        /// For each dimension, the indices that the filters on its variable select.
        /// </summary>
        private int[][] Select(IVariableFilter[] filters)
        {
            // A variable without arguments is its own single dimension, so filters on itself
            // apply.
            var dimensions = Arguments.Count == 0 ? new IVariable[] { this } : Arguments.ToArray();
            var shape = Values.Shape;
            return dimensions.Select((variable, d) =>
            {
                // Each filter on this dimension narrows the indices further, so several filters on
                // one variable intersect. Filters on variables that are not dimensions are never
                // looked at.
                IEnumerable<int> selected = Enumerable.Range(0, shape[d]);
                foreach (var filter in filters.Where(f => f.Variable == variable))
                {
                    var indexFilter = filter as VariableIndexFilter;
                    var valueFilter = filter as IVariableValueFilter;
                    var variableValues = variable.Values;
                    // An index filter keeps only its index; any other filter is used as a value
                    // filter, keeping the indices whose value it lists.
                    selected = indexFilter != null
                                   ? selected.Where(i => i == indexFilter.Index)
                                   : selected.Where(i => valueFilter.Values.Contains(variableValues[i]));
                }
                return selected.ToArray();
            }).ToArray();
        }
    }
}
