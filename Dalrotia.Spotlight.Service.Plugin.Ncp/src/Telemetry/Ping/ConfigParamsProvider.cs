/*
 * Adds the configured endpoint id to the NCP ping.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using DryIocAttributes;
    using Dalrotia.Oxygen.Common;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class ConfigParamsProvider : IPingParamsProvider
    {
        private readonly IOxygenConfiguration _config;

        public ConfigParamsProvider(IOxygenConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// The same EndpointId value goes under both "G" and "L", so each ping carries it twice
        /// under different keys.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["G"] = _config.EndpointId,
                ["L"] = _config.EndpointId
            };
        }
    }
}
