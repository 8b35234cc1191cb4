/*
 * Defines VPN license kinds and an event argument type that carries a license kind with a grace
 * period.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public enum VpnLicenseType
    {
        Unregistered,
        Registered,
        Pro,
        Free,
        Invalid = 7,
        /// <summary>
        /// Premium and PaidLicence both equal Pro (2) and FreeLicense equals Free (3), so these
        /// names compare equal to their targets.
        /// </summary>
        Premium = Pro,
        FreeLicense = Free,
        PaidLicence = Pro
    }

    /// <summary>
    /// GracePeriod is a double with no unit stated here.
    /// </summary>
    [Serializable]
    public sealed class VpnLicenseEventArgs : DefaultArgs
    {
        public VpnLicenseType LicenseType { get; set; }
        public double GracePeriod { get; set; }
    }
}
