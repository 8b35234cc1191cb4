/*
 * Wraps a reactive property so that the value it shows can be pinned for a while. The source is
 * combined with a frozen flag. While frozen, subscribers and GetValue see the pinned value; once
 * the handle from Freeze is disposed, they see the source again.
 */
namespace Dalrotia.Spotlight.Core.Ui.Reactive
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Core.Reactive;
    using Dalrotia.Spotlight.Common.Utils.Reactive;

    public class FreezableReactiveProperty<T, TProperty> : ObservableProperty<T>, IFreezableReactiveProperty<T, TProperty>
        where TProperty : IReactiveProperty<T>
    {
        private readonly BehaviorSubject<bool> _isFrozen;
        private readonly IObservable<T> _feed;

        private T _frozenValue;

        public FreezableReactiveProperty(TProperty source)
        {
            Source = source;
            _isFrozen = new BehaviorSubject<bool>(false);
            // Example: the source holds 5 and Freeze(9) emits 9. The source then moves to 6, which
            // yields 9 again and is dropped by DistinctUntilChanged. Disposing the handle emits 6.
            // Nothing flows until the source has produced a value, since CombineLatest needs both
            // inputs.
            _feed = source.CombineLatest(_isFrozen, (x, y) => (x, y))
                .Select(x => x.y ? _frozenValue : x.x)
                .DistinctUntilChanged()
                .ReplayLatest()
                .RefCount();
            AddAnchor(_isFrozen);
        }

        public TProperty Source { get; }

        public override IDisposable Subscribe(IObserver<T> observer)
        {
            return _feed.Subscribe(observer);
        }

        public IDisposable Freeze(T value)
        {
            // Only one freeze may be active; a second call before the first handle is disposed
            // throws.
            if (_isFrozen.Value)
            {
                throw new InvalidOperationException($"Unable to freeze multiple times.");
            }

            _frozenValue = value;
            _isFrozen.OnNext(true);
            return Disposable.Create(() => _isFrozen.OnNext(false));
        }

        protected override T GetValue()
        {
            return _isFrozen.Value ? _frozenValue : Source.Value;
        }
    }
}
