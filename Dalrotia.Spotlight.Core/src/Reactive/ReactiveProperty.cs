using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace Dalrotia.Spotlight.Core.Reactive
{
    /// <summary>
    /// Follows a source feed from construction on: the value is the initial one until the source
    /// emits, then its latest item. Items equal to the current value notify nobody; an error of the
    /// source is passed to the subscribers, its completion keeps the last value. Dispose stops
    /// following the source.
    /// </summary>
    public class ReactiveProperty<T> : ObservableProperty<T>
    {
        private readonly object _gate = new object();
        private readonly BehaviorSubject<T> _value;

        public ReactiveProperty(IObservable<T> source, T initialValue)
        {
            _value = new BehaviorSubject<T>(initialValue);
            // The source subscription is released before the value it writes to.
            AddAnchor(source.Subscribe(OnNext, OnError));
            AddAnchor(_value);
        }

        public override IDisposable Subscribe(IObserver<T> observer) => _value.Subscribe(observer);

        protected override T GetValue() => _value.Value;

        private void OnNext(T value)
        {
            lock (_gate)
            {
                if (EqualityComparer<T>.Default.Equals(_value.Value, value))
                {
                    return;
                }

                _value.OnNext(value);
            }
        }

        private void OnError(Exception error)
        {
            lock (_gate)
            {
                _value.OnError(error);
            }
        }
    }
}
