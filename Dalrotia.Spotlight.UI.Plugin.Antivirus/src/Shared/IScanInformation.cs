/*
 * Contract for whether a full scan is needed, the time since the last one, and a change feed.
 */
using Dalrotia.Functional;
using System;
using System.Reactive;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared
{
    public interface IScanInformation
    {
        bool IsFullScanRequired();

        Maybe<TimeSpan> LastFullScanAgo { get; }

        IObservable<Unit> IsFullScanRequiredFeed { get; }
    }
}
