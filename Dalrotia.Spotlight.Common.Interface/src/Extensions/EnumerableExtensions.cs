using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in order; the sequence is enumerated once.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Keeps the first item of each key, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seenKeys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<T> NonNull<T>(this IEnumerable<T> source) where T : class
            => source.Where(item => item != null);

        public static IEnumerable<T> NonNull<T>(this IEnumerable<T?> source) where T : struct
            => source.Where(item => item.HasValue).Select(item => item.Value);

        /// <summary>
        /// The items that are in exactly one of the two sequences.
        /// </summary>
        public static IEnumerable<T> SymmetricDifference<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            var difference = new HashSet<T>(first);
            difference.SymmetricExceptWith(second);
            return difference;
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
            => source == null || !source.Any();

        /// <summary>
        /// True when the source holds at least one of the items.
        /// </summary>
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> items)
            => source.Intersect(items).Any();
    }
}
