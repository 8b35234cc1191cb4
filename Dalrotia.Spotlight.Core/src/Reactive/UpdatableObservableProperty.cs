using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace Dalrotia.Spotlight.Core.Reactive
{
    /// <summary>
    /// Holds a value set through Update. An update equal to the current value notifies nobody.
    /// </summary>
    public class UpdatableObservableProperty<T> : ObservableProperty<T>, IUpdateableReactiveProperty<T>
    {
        private readonly object _gate = new object();
        private readonly BehaviorSubject<T> _value;

        public UpdatableObservableProperty(T initialValue)
        {
            _value = new BehaviorSubject<T>(initialValue);
            AddAnchor(_value);
        }

        public void Update(T value)
        {
            // The comparison and the notification run under one lock, so concurrent updates reach
            // subscribers in the order the value took them.
            lock (_gate)
            {
                if (EqualityComparer<T>.Default.Equals(_value.Value, value))
                {
                    return;
                }

                _value.OnNext(value);
            }
        }

        public override IDisposable Subscribe(IObserver<T> observer) => _value.Subscribe(observer);

        protected override T GetValue() => _value.Value;
    }
}
