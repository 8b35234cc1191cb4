/*
 * Maps a license and the products it covers to the features it unlocks, using a fixed table of
 * feature and predicate pairs. ExtractFeatures yields the feature of each pair whose predicate
 * holds, in table order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing.Features
{
    [ExportEx(typeof(ILicenseFeatureExtractor))]
    internal class LicenseFeatureExtractor : ILicenseFeatureExtractor
    {
        public IEnumerable<LicenseFeature> ExtractFeatures(LicenseInformation license,
            ISet<Product> products)
        {
            // The guards run as soon as the method is called, because the filtering below is
            // deferred until the result is enumerated.
            Guard.NotNull(license, nameof(license));
            Guard.NotNull(products, nameof(products));
            return _mappers
                .Where(mapper => mapper.Item2(license, products))
                .Select(mapper => mapper.Item1);
        }

        /// <summary>
        /// Most predicates test the license kind, but two need Speedup among the products. Example:
        /// a Prime license with no products yields six features, all but
        /// DevicePerformanceSpeedUpAll and OtherPcCleanup.
        /// </summary>
        private readonly (LicenseFeature, Func<LicenseInformation, ICollection<Product>, bool>)[] _mappers =
        {
            (LicenseFeature.DevicePerformanceSpeedUpAll, (license, products) => products.Contains(Product.Speedup)),
            (LicenseFeature.PerformanceOptimization, (license, products) => license.IsPrime() || license.IsUpdaterPro() || license.IsIsec()),
            (LicenseFeature.FileOptimization, (license, products) => license.IsPrime() || license.IsAos() || license.IsSpeedupPro()),
            (LicenseFeature.EnableUpdaterPro, (license, products) => license.IsPrime() || license.IsTrial()),
            (LicenseFeature.EmailCleaner, (license, products) => license.IsPrime() || license.IsIsec()),
            (LicenseFeature.OtherPcCleanup, (license, products) => products.Contains(Product.Speedup)),
            (LicenseFeature.FreeUpDiskSpace, (license, products)=> license.IsPrime()),
            (LicenseFeature.VPN, (license, products) => license.IsPrime() || license.IsVpnPro()),
        };
    }
}
