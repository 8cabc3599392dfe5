/*
 * Stores values of one type in a flat list together with an integer shape, and reads elements
 * either by flat position or by one index per dimension in row-major order. FlatIndex turns a
 * multi-index into a list position. Remap builds a copy in a new shape by asking a mapping
 * function for each new element's old index. The untyped IList members cast values to and from T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObraZo.Functions.Generic
{
    /// <summary>
    /// A list of values with a shape: element (i, j, k) of shape (ni, nj, nk) is at
    /// (i * nj + j) * nk + k.
    /// </summary>
    public class MultiDimensionalArray<T> : IMultiDimensionalArray<T>
    {
        private readonly List<T> values;

        /// <summary>
        /// An empty array has the one-dimensional shape [0].
        /// </summary>
        public MultiDimensionalArray() : this(new T[0], new[] { 0 })
        {
        }

        public MultiDimensionalArray(IEnumerable<T> values, int[] shape)
        {
            this.values = new List<T>(values);
            Shape = shape;
        }

        public int[] Shape { get; private set; }

        public object MaxValue
        {
            // Empty gives null, since Max and Min of an empty sequence of value types throw.
            get { return values.Count == 0 ? null : values.Max(); }
        }

        public object MinValue
        {
            get { return values.Count == 0 ? null : values.Min(); }
        }

        public int Count
        {
            get { return values.Count; }
        }

        public T this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        /// <summary>
        /// A single int picks the other indexer and reads the list position directly; two or more
        /// ints are mapped through Shape with FlatIndex.
        /// </summary>
        public T this[params int[] index]
        {
            get { return values[FlatIndex(Shape, index)]; }
            set { values[FlatIndex(Shape, index)] = value; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The position in the list of an element of an array of the given shape.
        /// </summary>
        public static int FlatIndex(int[] shape, int[] index)
        {
            var flat = 0;
            for (var d = 0; d < shape.Length; d++)
            {
                // The position is built one dimension at a time: for shape (2, 3, 4) and index (1,
                // 2, 3), flat goes 1, then 1 * 3 + 2 = 5, then 5 * 4 + 3 = 23. shape[0] only
                // multiplies the starting zero, so the first extent does not change the result.
                flat = flat * shape[d] + index[d];
            }
            return flat;
        }

        /// <summary>
        /// A copy in a new shape: each element takes the value of the element of this array that
        /// toOld names, or default(T) where it names none (null).
        /// </summary>
        public MultiDimensionalArray<T> Remap(int[] newShape, Func<int[], int[]> toOld)
        {
            // The new element count is the product of the extents; an empty newShape gives one
            // element, and a zero extent gives none.
            var count = newShape.Aggregate(1, (a, b) => a * b);
            var result = new List<T>(count);
            var index = new int[newShape.Length];
            for (var i = 0; i < count; i++)
            {
                // The same index array is passed on every call and changed afterwards, so toOld
                // must not keep it. For example, going from shape (2) to (3) with toOld giving
                // null for [2] yields [v0, v1, default(T)].
                var old = toOld(index);
                result.Add(old != null ? values[FlatIndex(Shape, old)] : default(T));
                // The index advances like an odometer: the last dimension counts up, and when it
                // reaches its extent it is reset to 0 and carries into the dimension before.
                for (var d = newShape.Length - 1; d >= 0; d--)
                {
                    if (++index[d] < newShape[d])
                    {
                        break;
                    }
                    index[d] = 0;
                }
            }
            return new MultiDimensionalArray<T>(result, newShape);
        }

        /// <summary>
        /// The list-changing members alter only the list; Shape stays as it was.
        /// </summary>
        public void Add(T item)
        {
            values.Add(item);
        }

        public void Insert(int index, T item)
        {
            values.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return values.Remove(item);
        }

        public void RemoveAt(int index)
        {
            values.RemoveAt(index);
        }

        public void Clear()
        {
            values.Clear();
        }

        public bool Contains(T item)
        {
            return values.Contains(item);
        }

        public int IndexOf(T item)
        {
            return values.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            values.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        object IList.this[int index]
        {
            get { return values[index]; }
            set { values[index] = (T)value; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)values).SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            values.Add((T)value);
            return values.Count - 1;
        }

        bool IList.Contains(object value)
        {
            // A value that is not a T, null included, gives false here and -1 in IndexOf instead
            // of a cast exception.
            return value is T && values.Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return value is T ? values.IndexOf((T)value) : -1;
        }

        void IList.Insert(int index, object value)
        {
            values.Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            if (value is T)
            {
                values.Remove((T)value);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)values).CopyTo(array, index);
        }
    }
}
