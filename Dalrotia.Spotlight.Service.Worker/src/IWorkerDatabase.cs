using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Worker
{
    /// <summary>
    /// The worker's own database (worker.brain.db), apart from the service's.
    /// </summary>
    public interface IWorkerDatabase : IDatabaseService
    {
    }
}
