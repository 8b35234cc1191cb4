/*
 * Serializable response returning the scan queue entries as a list of QueueItem.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    [Serializable]
    public class GetQueueResponse : DefaultResponse
    {
        public List<QueueItem> Items { get; set; }
    }
}
