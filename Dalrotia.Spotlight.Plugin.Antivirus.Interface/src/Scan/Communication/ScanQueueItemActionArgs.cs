using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    /// <summary>
    /// Asks for an action on one queue entry; the action's prefix names the state the entry is
    /// expected to be in.
    /// </summary>
    [Serializable]
    public class ScanQueueItemActionArgs : DefaultArgs
    {
        public string SessionId { get; set; }
        public Action RequiredAction { get; set; }

        public enum Action
        {
            /// <summary>
            /// Stops the scan that is currently running.
            /// </summary>
            RunningScan_Stop,
            /// <summary>
            /// Removes the scan from the queue.
            /// </summary>
            QueuedScan_Cancel,
            /// <summary>
            /// Tries to start the next scan.
            /// </summary>
            QueuedScan_RunNext,
            /// <summary>
            /// Retries to run the failed/canceled scan again.
            /// </summary>
            FailedScan_Retry,
            /// <summary>
            /// Retries to run the failed/canceled scan again.
            /// </summary>
            CanceledScan_Retry,

            // The names the UI's scan states send (Cancel, RunNext, Remove, Retry, ReDetectRestart)
            // and the service's scan queue handles (Pause, ResumeOrRunImmediately, RetryCanceled).
            Cancel = RunningScan_Stop,
            Pause = RunningScan_Stop,
            ResumeOrRunImmediately = QueuedScan_RunNext,
            RunNext = QueuedScan_RunNext,
            Remove = QueuedScan_Cancel,
            Retry = CanceledScan_Retry,
            RetryCanceled = CanceledScan_Retry,
            ReDetectRestart = FailedScan_Retry
        }
    }
}
