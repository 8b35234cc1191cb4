using System;
using System.Collections.Generic;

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
    }
}
