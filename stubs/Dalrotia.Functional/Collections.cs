// Replaces the collection helpers of the maker's Dalrotia.Functional library.
using System.Collections.Generic;

namespace Dalrotia.Functional
{
    public static class CollectionExtensions
    {
        /// <summary>Adds every item; lets a collection initializer take a whole sequence as one entry.</summary>
        public static void Add<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>Splits a sequence into its first three items and the rest; missing items are default.</summary>
        public static void Deconstruct<T>(this IEnumerable<T> source, out T first, out T second, out T third, out IEnumerable<T> rest)
        {
            var items = new List<T>(source);
            first = items.Count > 0 ? items[0] : default;
            second = items.Count > 1 ? items[1] : default;
            third = items.Count > 2 ? items[2] : default;
            rest = items.Count > 3 ? items.GetRange(3, items.Count - 3) : new List<T>();
        }
    }
}
