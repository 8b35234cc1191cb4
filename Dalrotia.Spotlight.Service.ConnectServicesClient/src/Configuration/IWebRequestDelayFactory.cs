/*
 * Creates IDelayAwaiter instances on demand, taking no arguments for each one.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    public interface IWebRequestDelayFactory
    {
        IDelayAwaiter CreateAwaiter();
    }
}
