/*
 * Adds the fixed value "SPL" under key "C" to every NCP ping, whatever the telemetry arguments.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class ClientDataParamsProvider : IPingParamsProvider
    {
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["C"] = "SPL",
            };
        }
    }
}
