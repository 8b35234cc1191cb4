/*
 * Managed service stopped asynchronously; StopAsync takes no cancellation token.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IAsyncStoppable : IManagedService
    {
        Task StopAsync();
    }
}
