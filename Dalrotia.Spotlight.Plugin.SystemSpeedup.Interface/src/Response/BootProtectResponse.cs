/*
 * Result of a boot-protect run, giving the number of changed items as an unsigned int.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootProtectResponse : DefaultResponse
    {
        public uint ChangedItemsCount { get; set; }
    }
}
