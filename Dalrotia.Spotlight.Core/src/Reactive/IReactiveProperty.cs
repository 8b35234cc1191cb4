using System;

namespace Dalrotia.Spotlight.Core.Reactive
{
    /// <summary>
    /// A value that can be observed: each subscriber gets the current value at once, then every
    /// change. Disposing it releases what it holds.
    /// </summary>
    public interface IReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T Value { get; }
    }
}
