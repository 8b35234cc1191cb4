/*
 * Adds several disposables to a CompositeDisposable in one call. The params overload forwards to
 * the enumerable overload, which checks both arguments with Guard.NotNull and adds the items in
 * enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Dalrotia.Spotlight.Common.Utils.Reactive
{
    public static class CompositeDisposableExtensions
    {
        public static void AddRange(this CompositeDisposable compositeDisposable, params IDisposable[] disposables)
        {
            AddRange(compositeDisposable, (IEnumerable<IDisposable>)disposables);
        }

        public static void AddRange(this CompositeDisposable compositeDisposable, IEnumerable<IDisposable> disposables)
        {
            Dalrotia.Common.Guards.Guard.NotNull(compositeDisposable, nameof(compositeDisposable));
            foreach (var disposable in Dalrotia.Common.Guards.Guard.NotNull(disposables, nameof(disposables)))
            {
                // If the composite is already disposed, Rx disposes each added item at once.
                compositeDisposable.Add(disposable);
            }
        }
    }
}
