/*
 * Adds the version of the stored bridge to the NCP ping under key "H".
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class BridgeParamsProvider : IPingParamsProvider
    {
        private readonly INcpStorage _ncpStorage;

        public BridgeParamsProvider(INcpStorage ncpStorage)
        {
            _ncpStorage = ncpStorage;
        }

        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            // Null-conditional access covers both missing bridge storage and a missing bridge. In
            // either case the value under "H" is null rather than an exception.
            var bridge = _ncpStorage.BridgeStorage?.GetBridge();

            return new Dictionary<string, string>
            {
                ["H"] = bridge?.Version.ToString()
            };
        }
    }
}
