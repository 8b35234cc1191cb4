/*
 * Declares turning NcpTelemetryArgs into a read-only map of string ping parameters.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    internal interface IPingParamsProvider
    {
        IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args);
    }
}
