/*
 * Holds a VPN license type and grace period taken from a license response or from license event
 * arguments, falling back to a shared free license with zero grace period.
 */
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
    internal class VpnLicenseInfo
    {
        /// <summary>
        /// Both factories return this one instance; its get-only properties keep it unchanged.
        /// </summary>
        private static readonly VpnLicenseInfo Default = new VpnLicenseInfo(
                type: VpnLicenseType.Free,
                gracePeriod: 0.0);

        public VpnLicenseInfo(VpnLicenseType type, double gracePeriod)
        {
            LicenseType = type;
            GracePeriod = gracePeriod;
        }

        public VpnLicenseType LicenseType { get; }

        public double GracePeriod { get; }

        public static VpnLicenseInfo FromResponse(VpnLicenseResponse response)
        {
            // A null response makes this comparison null, not true, so null and failed responses
            // both yield Default.
            if (response?.IsSuccess() != true)
            {
                return Default;
            }

            return new VpnLicenseInfo(
                type: response.LicenseType,
                gracePeriod: response.GracePeriod);
        }

        public static VpnLicenseInfo FromEventArgs(VpnLicenseEventArgs? args)
        {
            if (args == null)
            {
                return Default;
            }

            return new VpnLicenseInfo(
                type: args.LicenseType,
                gracePeriod: args.GracePeriod);
        }
    }
}
