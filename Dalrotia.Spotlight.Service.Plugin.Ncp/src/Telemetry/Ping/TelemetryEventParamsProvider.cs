/*
 * Copies the event type under "B" and the error text under "J" from the telemetry arguments into
 * the NCP ping, unchanged and possibly null.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class TelemetryEventParamsProvider : IPingParamsProvider
    {
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["B"] = args.EventType,
                ["J"] = args.ErrorText,
            };
        }
    }
}
