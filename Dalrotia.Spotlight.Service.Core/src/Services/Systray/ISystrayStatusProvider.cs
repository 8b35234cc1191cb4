/*
 * Works out the systray status through three overloads: with no input, from a given VPN status, or
 * from a read-only collection of findings. Status is an alias for the common SystrayStatus type.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    using Status = Common.Interface.Services.Systray.SystrayStatus;

    interface ISystrayStatusProvider
    {
        Status GetStatus();
        Status GetStatus(VpnStatus vpnStatus);
        Status GetStatus(IReadOnlyCollection<Finding> findings);
    }
}
