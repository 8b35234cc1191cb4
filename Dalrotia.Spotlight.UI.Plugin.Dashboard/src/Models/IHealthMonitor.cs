/*
 * Exposes the combined status as an observable feed.
 */
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    public interface IHealthMonitor
    {
        IObservable<CombinedStatus> Feed { get; }
    }
}
