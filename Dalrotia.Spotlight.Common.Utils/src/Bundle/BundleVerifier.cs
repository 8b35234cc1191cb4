using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Bundle
{
    /// <summary>
    /// A bundle id names the bundled product, for example "...-vpn-..."; the names are compared
    /// ignoring case. No bundle id means no bundle.
    /// </summary>
    [ExportEx(typeof(IBundleVerifier))]
    public class BundleVerifier : IBundleVerifier
    {
        private readonly IBundleIdProvider _bundleIdProvider;

        public BundleVerifier(IBundleIdProvider bundleIdProvider)
        {
            _bundleIdProvider = bundleIdProvider;
        }

        public bool IsSoftwareUpdaterBundle() => IsBundleOf("softwareupdater");

        public bool IsSpeedupBundle() => IsBundleOf("speedup");

        public bool IsVpnBundle() => IsBundleOf("vpn");

        private bool IsBundleOf(string product)
            => _bundleIdProvider.GetBundleId().HasValue(id => id.IndexOf(product, StringComparison.OrdinalIgnoreCase) >= 0);
    }
}
