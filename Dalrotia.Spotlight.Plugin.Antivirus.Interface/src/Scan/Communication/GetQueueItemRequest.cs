/*
 * Serializable request for one scan queue entry, picked by its session id.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    [Serializable]
    public class GetQueueItemRequest : DefaultArgs
    {
        public string SessionId { get; set; }
    }
}
