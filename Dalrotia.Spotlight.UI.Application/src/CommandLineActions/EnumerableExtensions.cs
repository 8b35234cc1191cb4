/*
 * Adds a lazy Prepend that yields the given value first, then each source item, doing nothing
 * until enumerated.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> source, T value)
        {
            yield return value;

            foreach (var x in source) yield return x;
        }
    }
}
