/*
 * Carries one full BootStoreItem together with its store location; BootStoreItem is marked
 * Serializable, so it can be serialized along with the response.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootStoreItemResponse : DefaultResponse
    {
        public BootStoreLocation Location { get; set; }
        public BootStoreItem Item { get; set; }
    }
}
