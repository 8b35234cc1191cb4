/*
 * Reply to GetLicense, adding a VpnLicenseType and a grace period held as a double to
 * DefaultResponse.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Response
{
    [Serializable]
    public class VpnLicenseResponse : DefaultResponse
    {
        public VpnLicenseType LicenseType { get; set; }
        public double GracePeriod { get; set; }
    }
}
