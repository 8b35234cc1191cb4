/*
 * Adds to the NCP ping, under key "D", the app id of the license chosen for evaluation through the
 * history retrieval strategy.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
    using Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class LicenseParamsProvider : IPingParamsProvider
    {
        private readonly ILicenseEvaluationProvider<IHistoryLicenseRetrievalStrategy> _licenseProvider;

        public LicenseParamsProvider(ILicenseEvaluationProvider<IHistoryLicenseRetrievalStrategy> licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        /// <summary>
        /// Match yields null both when no license is available and when the license has no App.
        /// Either way the key is still present, only without a value.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["D"] = _licenseProvider.GetLicenseToEvaluate().Match(l => l.App?.Id, () => (string) null)
            };
        }
    }
}
