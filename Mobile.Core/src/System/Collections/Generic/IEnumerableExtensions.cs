/*
 * Sequence helpers: running an action per item, testing for null or empty, pairing items with
 * their position, and splitting into fixed-size chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
            }
        }

        /// <summary>
        /// Null counts as empty; an ICollection answers from Count, and any other sequence answers
        /// from Any(), which reads at most one item.
        /// </summary>
        public static bool IsEnumerableNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null)
            {
                return true;
            }

            // If this is a list, use the Count property for efficiency. 
            // The Count property is O(1) while IEnumerable.Count() is O(N).
            var collection = enumerable as ICollection<T>;
            if (collection != null)
            {
                return collection.Count < 1;
            }

            return !enumerable.Any();
        }

        /// <summary>
        /// Indexes start at zero: [a, b] yields (a, 0), (b, 1).
        /// </summary>
        public static IEnumerable<(T val, int i)> WithIndex<T>(this IEnumerable<T> self)
        {
            return self.Select((item, index) => (item, index));
        }

        /// <summary>
        /// Each chunk is a lazy Take over what is left, and source becomes a stacked Skip, so every
        /// round enumerates from the start again; 1..5 with size 2 yields [1,2], [3,4], [5].
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunking<T>(this IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }
    }
}
