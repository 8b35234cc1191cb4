/*
 * Serializable response returning a single scan queue entry as a QueueItem.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    [Serializable]
    public class GetQueueItemResponse : DefaultResponse
    {
        public QueueItem Item { get; set; }
    }
}
