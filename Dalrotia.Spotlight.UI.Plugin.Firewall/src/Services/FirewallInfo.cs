/*
 * Reports whether the firewall runs through the integrated SDK: IsIntegratedSdk is true only when
 * the IntegratedFirewall and IntegratedFirewallSdk features are both present and the protection
 * SDK is installed.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Services
{
    [ExportEx(typeof(IFirewallInfo), IfAlreadyExported.Throw)]
    internal class FirewallInfo : IFirewallInfo
    {
        private readonly IReadOnlyProductFeatureSet _features;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;


        public FirewallInfo(IReadOnlyProductFeatureSet features, IEndpointProtectionInfo endpointProtectionInfo)
        {
            _features = features;
            _endpointProtectionInfo = endpointProtectionInfo;
        }

        /// <summary>
        /// Contains yields a nullable result, and GetValueOrDefault turns an unknown (null) answer
        /// into false. The &amp;&amp; chain stops at the first false check.
        /// </summary>
        public bool IsIntegratedSdk =>
            _features.Contains("IntegratedFirewall").GetValueOrDefault()
            && _features.Contains("IntegratedFirewallSdk").GetValueOrDefault()
            && _endpointProtectionInfo.IsProtectionSdkInstalled;
    }
}
