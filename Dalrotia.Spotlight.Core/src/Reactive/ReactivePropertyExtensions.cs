using System;
using System.Reactive.Linq;

namespace Dalrotia.Spotlight.Core.Reactive
{
    public static class ReactivePropertyExtensions
    {
        /// <summary>
        /// Subscribes to the feed at once and keeps its latest item as the property's value,
        /// starting from initialValue.
        /// </summary>
        public static IReactiveProperty<T> ToProperty<T>(this IObservable<T> source, T initialValue = default)
        {
            return new ReactiveProperty<T>(source, initialValue);
        }

        /// <summary>
        /// The property's changes only: the current value, which a subscription receives first,
        /// is left out.
        /// </summary>
        public static IObservable<T> SkipCurrentValue<T>(this IReactiveProperty<T> property)
        {
            return property.Skip(1);
        }
    }
}
