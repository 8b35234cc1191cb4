using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    /// <summary>
    /// Scan queue service interface
    /// </summary>
    public interface IScanQueueServiceBase
    {
        /// <summary>
        /// Get the current state of the queue
        /// </summary>
        /// <returns>Queue</returns>
        GetQueueResponse GetQueue();

        /// <summary>
        /// Get a specific entry from the queue including scan state
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        GetQueueItemResponse GetQueueItem(GetQueueItemRequest request);

        /// <summary>
        /// Modify a scan in the queue
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        DefaultResponse ChangeScan(ScanQueueItemActionArgs args);

        /// <summary>
        /// Queue changed event
        /// </summary>
        event EventHandler<DefaultArgs> QueueChanged;

        /// <summary>
        /// Event to provide running scn progress
        /// </summary>
        event EventHandler<RunningScanProgressChangedEventArgs> RunningScanProgress;
    }
}
