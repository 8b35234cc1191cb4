/*
 * Wraps an element's event, looked up by name, as an Rx observable of event patterns; T is the
 * event-args type.
 */
namespace Dalrotia.Spotlight.Core.Ui.Reactive
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Windows;

    public static class FrameworkElementExtensions
    {
        public static IObservable<EventPattern<T>> ObserveEvent<T>(this FrameworkElement element, string eventName)
        {
            return Observable.FromEventPattern<T>(element, eventName);
        }
    }
}
