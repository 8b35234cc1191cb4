/*
 * Declares a condition on an optional license that decides whether the AvPro background scan
 * notification is shown.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal interface IShowAvProBackgroundScanNotificationCondition
    {
        bool IsMet(Maybe<LicenseInformation> license);
    }
}
