using System;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    /// <summary>
    /// The overlay page's closeAlert and displayAlert requests, as the alert handler receives them.
    /// </summary>
    internal interface IAlertApiEventSource : IObservable<ClosingReason>, IObservable<DisplayAlertRequest>
    {
    }
}
