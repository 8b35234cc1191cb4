/*
 * Declares asynchronous device unregistration, complete when the returned task finishes.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface IDeviceRegistrar
    {
        Task UnregisterDeviceAsync();
    }
}
