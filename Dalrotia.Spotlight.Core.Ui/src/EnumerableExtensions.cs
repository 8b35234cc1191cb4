/*
 * Adds an Except overload that takes the items to remove as a params list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Core.Ui
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source, params T[] items)
        {
            // The cast makes this call bind to LINQ's Except instead of recursing into itself.
            // Like LINQ's version, it also drops duplicates, so {1,1,2,3}.Except(2) yields 1,3.
            return source.Except((IEnumerable<T>)items);
        }
    }
}
