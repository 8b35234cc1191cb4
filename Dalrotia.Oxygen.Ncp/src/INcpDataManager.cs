using System;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Rest.Models;

namespace Dalrotia.Oxygen.Ncp
{
    /// <summary>
    /// The enum for synchronizing requests sources
    /// </summary>
    public enum SynchronizationRequestSource
    {
        /// <summary>
        /// From a SPoC event, such as scans finished or state changed
        /// </summary>
        SpocEvent,

        /// <summary>
        /// From an endpoint ID change (cleanup Inbox messages when endpoint ID changed)
        /// </summary>
        EndpointIdSync,

        /// <summary>
        /// This source is needed to handle the recovery procedure for Endpoint Id used
        /// in sync route. See <see cref="INcpDataManager.SynchronizeMessagesTrackedAsync"/>
        /// for more details.
        /// </summary>
        RecoveryEndpointId
    }

    /// <summary>
    /// Async members return tasks; the bool and Status results report outcome instead of throwing.
    /// </summary>
    public interface INcpDataManager
    {
        event EventHandler<MessageUpdatedEventArgs> MessageUpdated;
        void Start();
        void Stop();
        Task SynchronizeMessagesTrackedAsync(string entityId, SynchronizationRequestSource synchronizationRequestSource);
        Task<bool> DownloadMessage(DownloadMessage args);
        Task UpdateMessage(UpdateMessage args);
        bool UpdateLocalMessageState(UpdateLocalStateMessage args);
        Task CallNcpServer(NcpServerCallMessage args);
        Task<PerformNcpServerCallResponse> CallNcpServerForResult(PerformNcpServerCallMessage args);
        Task<ProductEventResponse> CaptureProductEvent(CaptureProductEventCommand args);
        Task FlushServerRetries();
        Task CleanupStorage(CleanupMethod cleanup);
        Task<bool> CheckStorage();
        Task<Status> ExecuteScriptAsync(ExecuteScriptMessage args);
        Task ExecuteMCRecordAsync(string messageId);
        /// <summary>
        /// Synchronous check by message id.
        /// </summary>
        bool IsScriptMessage(string messageId);
    }

    /// <summary>
    /// Flags: values combine, e.g. PurgeExpired | PurgeDuplicates = 5. New members need an unused
    /// power of two.
    /// </summary>
    [Flags]
    public enum CleanupMethod
    {
        /// <summary>
        /// Zero, so it is the empty combination and cannot be tested with HasFlag.
        /// </summary>
        NoCleanup = 0,
        PurgeExpired = 1,
        CleanOrphanedFiles = 2,
        PurgeDuplicates = 4,
        DeleteAllMessages = 8
    }
}
