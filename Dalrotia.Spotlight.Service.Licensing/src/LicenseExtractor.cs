/*
 * Picks one license out of a set of mappings, either overall or for a single product. Both paths
 * feed GetBestLicense, which drops incomplete and expired mappings, sorts the rest with the
 * injected comparer and takes the head. When nothing is left, it returns a fresh fallback of type
 * UNKNOWN, so neither public method returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Core.Enums;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicenseExtractor))]
    internal class LicenseExtractor : ILicenseExtractor
    {
        private readonly IComparer<LicenseMapping> _licenseComparer;
        private readonly IDictionary<Product, string> _serviceIds;
        private readonly ILicensePropertyExtractor _propertyExtractor;

        public LicenseExtractor(IComparer<LicenseMapping> licenseComparer, ILicensePropertyExtractor propertyExtractor)
        {
            _licenseComparer = licenseComparer;
            _propertyExtractor = propertyExtractor;
            // Built once per instance, this maps every Product value to its service ID for the
            // lookups in ExtractLicense.
            _serviceIds = EnumValues.GetAll<Product>().ToDictionary(product => product, product => product.GetServiceId());
        }

        public LicenseInformation ExtractMainLicense(IEnumerable<LicenseMapping> licenseMappings)
        {
            var result = GetBestLicense(licenseMappings);
            if (result.IsFallbackFree())
            {
                return result;
            }

            // A result of type UNKNOWN that IsFallbackFree does not flag is swapped for
            // FreeLicense, which carries an app ID but no key.
            return result.Type != LicenseType.UNKNOWN ? result : FreeLicense;
        }

        public LicenseInformation ExtractLicense(Product product, IEnumerable<LicenseMapping> licenseMappings)
        {
            var serviceId = _serviceIds[product];
            // A null mapping list stays null here, and GetBestLicense then returns the fallback.
            var licensesForProduct =
                licenseMappings?.Where(usage => usage.ServiceIds.Contains(serviceId));

            return GetBestLicense(licensesForProduct);
        }

        private LicenseInformation GetBestLicense(IEnumerable<LicenseMapping> licenseMappings)
        {
            var licenseResult = licenseMappings?.Where(IsNotEmpty)
                              .Where(mapping => !_propertyExtractor.IsExpired(mapping.License))
                              .OrderBy(mapping => mapping, _licenseComparer)
                              .Select(mapping => mapping.License)
                              .FirstOrDefault();

            // Reached with null either when the input was null or when every mapping was
            // incomplete or expired.
            return licenseResult ?? FreeFallbackLicense;
        }

        private static bool IsNotEmpty(LicenseMapping mapping)
        {
            return mapping?.License != null && mapping.ServiceIds != null;
        }

        /// <summary>
        /// Expression-bodied, so every read creates a new object, and callers never share or alter
        /// one instance.
        /// </summary>
        private static LicenseInformation FreeFallbackLicense =>
            new LicenseInformation
            {
                Key = LicenseInformationExtensions.UnknownFallbackLicenseKey,
                Type = LicenseType.UNKNOWN
            };

        private static LicenseInformation FreeLicense =>
            new LicenseInformation
            {
                Type = LicenseType.UNKNOWN,
                App = new AppInformation
                {
                    Id = "sptl1"
                }
            };
    }
}
