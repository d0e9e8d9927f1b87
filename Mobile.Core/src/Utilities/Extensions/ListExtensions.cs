/*
 * Moves the element at index to position 0, shifting the elements before it back by one.
 */
using System.Collections.Generic;

namespace Mobile.Core.Utilities.Extensions
{
    public static class ListExtensions
    {
        public static void MoveItemAtIndexToFront<T>(this List<T> list, int index)
        {
            T tmp = list[index];
            list.RemoveAt(index);
            list.Insert(0, tmp);
        }
    }
}
