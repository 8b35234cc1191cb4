/*
 * Returns one boot store item id, a long like BootStoreItem.Id, together with the store location
 * it belongs to.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootStoreGetItemIdForKeyResponse : DefaultResponse
    {
        public BootStoreLocation Location { get; set; }
        public long ItemId { get; set; }
    }
}
