/*
 * A reactive property over a Source property, where Freeze takes a value and returns a disposable
 * handle.
 */
using System;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Core.Ui.Reactive
{
    public interface IFreezableReactiveProperty<T, out TProperty> : IReactiveProperty<T>
        where TProperty : IReactiveProperty<T>
    {
        TProperty Source { get; }
        IDisposable Freeze(T value);
    }
}
