using System.Collections;
using System.Collections.Generic;

namespace ObraZo.Functions.Generic
{
    /// <summary>
    /// Values stored in one list, in C order, with the shape of the arguments they belong to.
    /// </summary>
    public interface IMultiDimensionalArray : IList
    {
        int[] Shape { get; }

        object MaxValue { get; }

        object MinValue { get; }
    }

    public interface IMultiDimensionalArray<T> : IMultiDimensionalArray, IList<T>
    {
        new int Count { get; }

        new T this[int index] { get; set; }

        T this[params int[] index] { get; set; }
    }
}
