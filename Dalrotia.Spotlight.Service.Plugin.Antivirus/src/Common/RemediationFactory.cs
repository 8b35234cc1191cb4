/*
 * Hands out the remediation implementation. With the protection SDK installed, it builds an
 * EndpointProtectionRemediation over the real-time API and a one-shot timer; otherwise it builds a
 * LegacyRemediation with no arguments.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    internal class RemediationFactory
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly Lazy<IRealTimeProtectionApi> _realTimeProtectionApi;
        private readonly IOneShotTimer _timer;

        public RemediationFactory(IEndpointProtectionInfo endpointProtectionInfo, 
            Lazy<IRealTimeProtectionApi> realTimeProtectionApi, IOneShotTimer timer)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _realTimeProtectionApi = realTimeProtectionApi;
            _timer = timer;
        }

        [ExportEx]
        public IRemediation Create()
        {
            // The cast to IRemediation gives both branches of the conditional a common type, and
            // the real-time API is resolved only on the SDK branch.
            IRemediation remediation = _endpointProtectionInfo.IsProtectionSdkInstalled
                ? (IRemediation) new EndpointProtectionRemediation(_realTimeProtectionApi.Value, _timer)
                : new LegacyRemediation();
            return remediation;
        }
    }
}
