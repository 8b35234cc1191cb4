/*
 * User-activity condition that is met when the foreground process name exactly matches one of the
 * listed browser names, ignoring case.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity.Conditions
{
    [ExportEx(typeof(IUserActivityCondition))]
    internal sealed class UserIsUsingBrowser : IUserActivityCondition
    {
        private static readonly string[] KnownBrowserProcessNames = {
            "MicrosoftEdge", 
            "SZBrowser",
            "brave", "chrome", "firefox", "iexplore", "iexplorer", "msedge", "opera", "safari", "vivaldi"
        };

        public bool IsMet(UserActivityInfo info)
        {
            // The match is whole-name and ordinal ignore-case: "Chrome" matches, but "chrome.exe"
            // does not.
            return KnownBrowserProcessNames.Contains(info.ForegroundProcessName, StringComparer.OrdinalIgnoreCase);
        }
    }
}
