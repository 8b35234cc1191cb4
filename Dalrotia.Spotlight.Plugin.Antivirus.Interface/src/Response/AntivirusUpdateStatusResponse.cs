/*
 * Serializable response carrying the antivirus update status: last update, whether updating,
 * percentage and last result.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class AntivirusUpdateStatusResponse : DefaultResponse
    {
        public AntivirusUpdateStatus UpdateStatus { get; set; }
    }
}
