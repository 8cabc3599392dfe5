/*
 * Adds each item of a sequence to any IList, in order, with one Add call per item.
 */
using System.Collections.Generic;

namespace ObraZo.Utils.Collections.Extensions
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }
}
