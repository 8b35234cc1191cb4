using System;
using System.Reactive.Disposables;

namespace Dalrotia.Spotlight.Core.Reactive
{
    /// <summary>
    /// Base of the reactive properties: Value reads GetValue, and Dispose releases everything
    /// added through AddAnchor, in the order it was added.
    /// </summary>
    public abstract class ObservableProperty<T> : IReactiveProperty<T>
    {
        private readonly CompositeDisposable _anchors = new CompositeDisposable();

        public T Value => GetValue();

        public abstract IDisposable Subscribe(IObserver<T> observer);

        public void Dispose() => _anchors.Dispose();

        protected abstract T GetValue();

        protected void AddAnchor(IDisposable anchor) => _anchors.Add(anchor);
    }
}
