/*
 * Host-side connection contract that adds starting on a named pipe and stopping to the shared
 * CreateService call.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface IConnectionServiceHost : IConnectionServiceBase
    {
        DefaultResponse Start(string pipeName);
        DefaultResponse Stop();
    }
}
