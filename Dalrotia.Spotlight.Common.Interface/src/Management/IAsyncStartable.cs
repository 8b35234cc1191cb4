/*
 * Managed service started asynchronously, taking a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IAsyncStartable : IManagedService
    {
        Task StartAsync(CancellationToken cancellationToken);
    }
}
