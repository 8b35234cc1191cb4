/*
 * A delegate that takes connection status arguments and returns a bool result.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster
{
    public delegate bool NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args);
}
