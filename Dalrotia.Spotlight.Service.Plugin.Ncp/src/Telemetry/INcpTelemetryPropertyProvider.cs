/*
 * Declares the base telemetry properties, as string pairs, for an NCP message id.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry
{
    internal interface INcpTelemetryPropertyProvider
    {
        IReadOnlyDictionary<string, string> GetBaseProperties(string ncpMessageId);
    }
}
