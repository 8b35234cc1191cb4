using System;
using System.Reactive;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    /// <summary>
    /// Emits when the overlay is to stop waiting for its page to ask to be displayed.
    /// </summary>
    internal interface ITimeoutStrategy : IObservable<Unit>
    {
    }

    /// <summary>
    /// A timeout that also ends when the application state changes.
    /// </summary>
    internal interface IApplicationStateOrTimeoutStrategy : ITimeoutStrategy
    {
    }
}
