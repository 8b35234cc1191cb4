/*
 * Declares checking a finished background scan's event data to learn whether its notification will
 * be suppressed.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal interface IBackgroundNotificationSuppressor
    {
        bool WillNotificationBeSuppressed(BackgroundScanFinishedEventArgs args);
    }
}
