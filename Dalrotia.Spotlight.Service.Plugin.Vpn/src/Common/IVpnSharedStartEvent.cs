/*
 * Contract for obtaining a named wait handle used as a start signal.
 */
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Common
{
    public interface IVpnSharedStartEvent
    {
        EventWaitHandle Create();
    }
}
