/*
 * Gives the name of the page function used for pingbacks and raises an event when a pingback
 * executes.
 */
using System;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IJavaScriptPingbackReceiver
    {
        event EventHandler PingbackExecuted;
        string PingbackFunctionName { get; }
    }
}
