/*
 * A one-shot timer with two update calls, one taking a nullable timeout and one taking an
 * AppStatus; both return a bool.
 */
using System;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Common.Interface.Timer;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    public interface IAvUnavailabilityTimer : IOneShotTimer
    {
        bool Update(TimeSpan? timeout);

        bool UpdateFromAppStatus(AppStatus appStatus);
    }
}
