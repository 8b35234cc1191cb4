/*
 * Contract for processing alert bridge messages and announcing close-alert requests through an
 * event.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler
{
    internal interface INcpAlertApiHandler
    {
        event EventHandler<CloseAlertEventArgs> CloseAlertInvoked;
        MessageBase Process(AlertApiMessage args);
    }
}
