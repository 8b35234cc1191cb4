/*
 * A delegate that takes notify-agent arguments for sending and returns a bool result.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster
{
    public delegate bool SendUserAgentData(GameBoosterNotifyAgentArgs args);
}
