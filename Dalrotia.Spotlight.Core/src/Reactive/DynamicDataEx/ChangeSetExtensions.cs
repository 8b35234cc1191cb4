using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;

namespace Dalrotia.Spotlight.Core.Reactive.DynamicDataEx
{
    public static class ChangeSetExtensions
    {
        /// <summary>
        /// Emits the latest value of every item's feed whenever an item's
        /// feed emits or the cache changes; once all items are gone it emits an empty list.
        /// </summary>
        public static IObservable<IReadOnlyList<TValue>> CombineLatestMany<TObject, TKey, TValue>(
            this IObservable<IChangeSet<TObject, TKey>> source,
            Func<TObject, IObservable<TValue>> selector)
        {
            // Each change of the cache replaces the combination of the previous items; Switch
            // drops the subscriptions to feeds of items that left.
            return source
                .ToCollection()
                .Select(items => items.Count == 0
                    ? Observable.Return<IReadOnlyList<TValue>>(new TValue[0])
                    : items.Select(selector).CombineLatest().Select(values => (IReadOnlyList<TValue>)values.ToArray()))
                .Switch();
        }
    }
}
