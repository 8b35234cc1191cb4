// Replaces the Maybe extension methods of the maker's Dalrotia.Functional library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Functional
{
    public static class MaybeExtensions
    {
        /// <summary>A Maybe holding the value; null gives none.</summary>
        public static Maybe<T> AsMaybe<T>(this T value) => value;

        /// <summary>A Maybe holding the nullable's value; no value gives none.</summary>
        public static Maybe<T> AsMaybe<T>(this T? value) where T : struct => value.HasValue ? value.Value : Maybe<T>.None;

        /// <summary>A Maybe of a nullable flattened: none, or a held null, gives none.</summary>
        public static Maybe<T> AsMaybe<T>(this Maybe<T?> value) where T : struct => value.Match(v => v.AsMaybe(), () => Maybe<T>.None);

        public static Maybe<T> ToMaybe<T>(this T value) => value;

        /// <summary>A Maybe holding the value, typed as Maybe&lt;T&gt; for the T given; null gives none.</summary>
        public static Maybe<T> AsJust<T>(this T value) => value;

        public static Maybe<T> FirstOrNone<T>(this IEnumerable<T> source)
        {
            foreach (var item in source)
            {
                return item;
            }

            return Maybe<T>.None;
        }

        public static Maybe<T> FirstOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return item;
                }
            }

            return Maybe<T>.None;
        }

        public static Maybe<T> LastOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var last = Maybe<T>.None;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    last = item;
                }
            }

            return last;
        }

        /// <summary>The values of the Maybes that hold one, in order, read lazily.</summary>
        public static IEnumerable<T> GetItemsWithValue<T>(this IEnumerable<Maybe<T>> source)
        {
            foreach (var item in source)
            {
                if (item.HasValue())
                {
                    yield return item.ValueOrDefault();
                }
            }
        }

        public static Maybe<TValue> GetValueOrNone<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : Maybe<TValue>.None;

        /// <summary>The first Maybe that holds a value; the sequence is read only that far.</summary>
        public static Maybe<T> FirstSomeOrNone<T>(this IEnumerable<Maybe<T>> source)
        {
            foreach (var item in source)
            {
                if (item.HasValue())
                {
                    return item;
                }
            }

            return Maybe<T>.None;
        }

        /// <summary>Calls the factories in order until one gives a value; the later ones are not called.</summary>
        public static Maybe<T> FirstSomeOrNone<T>(this IEnumerable<Func<Maybe<T>>> factories) =>
            factories.Select(factory => factory()).FirstSomeOrNone();

        /// <summary>Calls the factories in order until one gives a value; the later ones are not called.</summary>
        public static Maybe<T> FirstSomeOrNone<T>(params Func<Maybe<T>>[] factories) =>
            ((IEnumerable<Func<Maybe<T>>>)factories).FirstSomeOrNone();

        /// <summary>The value as a sequence of one, or an empty sequence: for adding to a collection only when present.</summary>
        public static IEnumerable<T> ToAddIfHasValue<T>(this Maybe<T> maybe)
        {
            if (maybe.TryGetValue(out var value))
            {
                yield return value;
            }
        }

        public static string ValueOrEmptyString(this Maybe<string> maybe) => maybe.ValueOr(string.Empty);
    }
}
