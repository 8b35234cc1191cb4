/*
 * Maps an endpoint protection SDK trust level onto the product's TrustLevel.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using TrustLevel = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.TrustLevel;
using SDKTrustLevel = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallTrustLevel;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal static class FirewallTrustLevelToProductTrustLevelConverter
    {
        public static TrustLevel Convert(SDKTrustLevel sdkTrustLevel)
        {
            // Only Trusted carries over; every other SDK value, including any added to that enum
            // later, becomes NotSpecified rather than throwing.
            return sdkTrustLevel == SDKTrustLevel.Trusted ? TrustLevel.Trusted : TrustLevel.NotSpecified;
        }
    }
}
