/*
 * Lists the boot store items of one location by their long ids only, without the item data that
 * BootStoreItemResponse carries.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootStoreGetItemsResponse : DefaultResponse
    {
        public BootStoreLocation Location { get; set; }
        public List<long> ItemIds { get; set; }
    }
}
