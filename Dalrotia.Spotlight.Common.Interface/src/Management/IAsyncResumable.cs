/*
 * Managed service that resumes asynchronously, taking a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IAsyncResumable : IManagedService
    {
        Task ResumeAsync(CancellationToken cancellationToken);
    }
}
