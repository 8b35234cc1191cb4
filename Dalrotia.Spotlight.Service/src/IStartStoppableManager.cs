using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// Starts, stops, suspends and resumes the service's components.
    /// </summary>
    public interface IStartStoppableManager
    {
        Task StartAllAsync(CancellationToken cancellationToken);

        Task StopAllAsync();

        Task SuspendAllAsync();

        Task ResumeAllAsync(CancellationToken cancellationToken);
    }
}
