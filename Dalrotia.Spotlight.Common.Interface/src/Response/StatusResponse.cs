/*
 * Response carrying one StatusType value alongside the base status.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class StatusResponse : DefaultResponse
    {
        public StatusType StatusType { get; set; }
    }
}
