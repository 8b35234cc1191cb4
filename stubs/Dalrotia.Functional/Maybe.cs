// Replaces the Maybe<T> type of the maker's Dalrotia.Functional library: a value or none.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Functional
{
    /// <summary>Holds one value or none. The default instance is none; a null value is none.</summary>
    [Serializable]
    [JsonConverter(typeof(MaybeJsonConverter))]
    public readonly struct Maybe<T> : IEquatable<Maybe<T>>, IMaybe
    {
        private readonly T _value;
        private readonly bool _hasValue;

        private Maybe(T value)
        {
            _value = value;
            _hasValue = value != null;
        }

        public static Maybe<T> None => default;

        /// <summary>A Maybe holding the value; a null value gives none.</summary>
        public static Maybe<T> Some(T value) => new Maybe<T>(value);

        internal static Maybe<T> From(T value) => new Maybe<T>(value);

        public static implicit operator Maybe<T>(T value) => new Maybe<T>(value);

        public static implicit operator Maybe<T>(Maybe.NoneValue none) => default;

        public bool HasValue() => _hasValue;

        public bool HasValue(Func<T, bool> predicate) => _hasValue && predicate(_value);

        public TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none) => _hasValue ? some(_value) : none();

        public void Match(Action<T> some, Action none)
        {
            if (_hasValue)
            {
                some(_value);
            }
            else
            {
                none();
            }
        }

        /// <summary>Runs the action on the value, if any; gives this Maybe back.</summary>
        public Maybe<T> MatchSome(Action<T> some)
        {
            if (_hasValue)
            {
                some(_value);
            }

            return this;
        }

        public void MatchNone(Action none)
        {
            if (!_hasValue)
            {
                none();
            }
        }

        public TResult MatchOrDefault<TResult>(Func<T, TResult> some, TResult defaultValue = default) =>
            _hasValue ? some(_value) : defaultValue;

        public Maybe<TResult> Select<TResult>(Func<T, TResult> selector) =>
            _hasValue ? Maybe<TResult>.From(selector(_value)) : Maybe<TResult>.None;

        /// <summary>A selector that itself gives a Maybe is flattened: none at either step gives none.
        /// Where a selector fits both forms (a value that converts to the Maybe asked for), this one
        /// is taken; both give the same Maybe.</summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public Maybe<TResult> Select<TResult>(Func<T, Maybe<TResult>> selector) =>
            _hasValue ? selector(_value) : Maybe<TResult>.None;

        /// <summary>The value as TResult if it is one, otherwise none.</summary>
        public Maybe<TResult> OfType<TResult>() => _hasValue && _value is TResult result ? Maybe<TResult>.From(result) : Maybe<TResult>.None;

        public bool TryGetValue(out T value)
        {
            value = _value;
            return _hasValue;
        }

        public Maybe<T> Where(Func<T, bool> predicate) => _hasValue && predicate(_value) ? this : None;

        public T ValueOr(T alternative) => _hasValue ? _value : alternative;

        public T ValueOr(Func<T> alternativeFactory) => _hasValue ? _value : alternativeFactory();

        public T ValueOrDefault() => _hasValue ? _value : default;

        public T ValueOrDefault(T defaultValue) => _hasValue ? _value : defaultValue;

        public T ValueOrThrow(Func<Exception> exceptionFactory) => _hasValue ? _value : throw exceptionFactory();

        public T ValueOrThrow(string message) => _hasValue ? _value : throw new InvalidOperationException(message);

        public Maybe<T> ValueOrMaybe(Maybe<T> alternative) => _hasValue ? this : alternative;

        public Maybe<T> ValueOrMaybe(Func<Maybe<T>> alternativeFactory) => _hasValue ? this : alternativeFactory();

        public bool Equals(Maybe<T> other) =>
            _hasValue == other._hasValue && (!_hasValue || EqualityComparer<T>.Default.Equals(_value, other._value));

        public override bool Equals(object obj) => obj is Maybe<T> other && Equals(other);

        public override int GetHashCode() => _hasValue ? EqualityComparer<T>.Default.GetHashCode(_value) : 0;

        public override string ToString() => _hasValue ? $"Some({_value})" : "None";

        bool IMaybe.HasValue => _hasValue;

        object IMaybe.Value => _value;

        Type IMaybe.ValueType => typeof(T);
    }

    /// <summary>
    /// Makes Maybe values. Maybe.None converts to every Maybe&lt;T&gt;; Maybe.None&lt;T&gt;() (in the base
    /// class, so that both forms can stand) names the type.
    /// </summary>
    public class Maybe : MaybeFactory
    {
        private Maybe()
        {
        }

        /// <summary>None of any type: converts to every Maybe&lt;T&gt;.</summary>
        public static NoneValue None => default;

        /// <summary>A Maybe holding the value; a null value gives none.</summary>
        public static Maybe<T> Some<T>(T value) => Maybe<T>.From(value);

        /// <summary>The none that converts to every Maybe&lt;T&gt;.</summary>
        public readonly struct NoneValue
        {
            public override string ToString() => "None";
        }
    }

    /// <summary>Holds the generic factory methods of <see cref="Maybe"/>.</summary>
    public abstract class MaybeFactory
    {
        public static Maybe<T> None<T>() => Maybe<T>.None;
    }
}
