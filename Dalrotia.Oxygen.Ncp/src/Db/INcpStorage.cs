using System.Threading.Tasks;

namespace Dalrotia.Oxygen.Ncp.Db
{
    /// <summary>
    /// Represents an instance of storage that reside around NcpEngine
    /// </summary>
    public interface INcpStorage
    {
        /// <summary>
        /// Accesses Bridge storage block
        /// </summary>
        IBridgeStorage BridgeStorage { get; }

        /// <summary>
        /// Accesses Evaluator storage block
        /// </summary>
        IEvaluatorStorage EvaluatorStorage { get; }

        /// <summary>
        /// Accesses Resource storage block
        /// </summary>
        IResourceStorage ResourceStorage { get; }

        /// <summary>
        /// Accesses Message storage block
        /// </summary>
        IMessageStore MessageStore { get; }

        /// <summary>
        /// Accesses MessageCampaign storage block
        /// </summary>
        IMCRecord MCRecord { get; }

        /// <summary>
        /// Tracks whether a scheduled execution is running.
        /// </summary>
        ISchedulerRecord SchedulerRecord { get; }
        ITelemetryRecord TelemetryRecord { get; }

        /// <summary>
        /// Returns storage usage as a long.
        /// </summary>
        Task<long> CalculateUtilizationAsync();
        long CalculateUtilization();

        /// <summary>
        /// Removes files that no MarkInUseFiles call has marked as in use.
        /// </summary>
        Task CleanupOrphanedFilesAsync();
        void CleanupOrphanedFiles();

        /// <summary>
        /// Removes every stored file, including ones still in use.
        /// </summary>
        Task CleanupAllFilesAsync();
        void CleanupAllFiles();
    }
}
