/*
 * Serializable reply to a module status query, adding the module's status to the default response.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class GetStatusResponse : DefaultResponse
    {
        public AntivirusModuleStatus Status { get; set; }
    }
}
