/*
 * Response carrying a SystrayStatus value alongside the status inherited from the base response.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Services.Systray;

    [Serializable]
    public class SystrayStatusResponse : DefaultResponse
    {
        public SystrayStatus Status { get; set; }
    }
}
