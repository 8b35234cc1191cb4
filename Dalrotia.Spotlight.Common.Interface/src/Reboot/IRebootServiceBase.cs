/*
 * Requests a reboot and returns a DefaultResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Reboot
{
    public interface IRebootServiceBase
    {
        DefaultResponse Reboot();
    }
}
