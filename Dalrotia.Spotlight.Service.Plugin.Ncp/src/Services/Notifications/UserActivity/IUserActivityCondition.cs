/*
 * Declares a condition checked against UserActivityInfo that reports whether it is met.
 */
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    internal interface IUserActivityCondition
    {
        bool IsMet(UserActivityInfo info);
    }
}
