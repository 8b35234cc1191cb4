/*
 * Small Rx operators: replay only the latest value, emit full sliding windows, unwrap Maybe values
 * that hold a value, and drop null items.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Reactive
{
    public static class ObservableExtensions
    {
        public static IConnectableObservable<T> ReplayLatest<T>(this IObservable<T> source)
        {
            var replayMaxBufferSize = 1;
            // The result is connectable, so nothing flows until Connect is called.
            return source.Replay(replayMaxBufferSize);
        }

        public static IObservable<IList<T>> SlidingWindow<T>(this IObservable<T> source, int count)
        {
            // Buffer(count, 1) starts a window at every item, and the count check drops the
            // shorter trailing windows emitted on completion. Example: count 3 over 1, 2, 3, 4
            // gives [1,2,3] and [2,3,4].
            return source.Buffer(count, 1).Where(list => list.Count == count);
        }

        public static IObservable<T> GetItemsWithValue<T>(this IObservable<Maybe<T>> source)
        {
            return source.Where(s => s.HasValue())
                        .Select(s => s.ValueOrThrow(() => new InvalidOperationException("Value expected at that point.")));
        }

        public static IObservable<T> NonNull<T>(this IObservable<T> source) where T : class
        {
            return source.Where(val => val != null);
        }
    }
}
