/*
 * Collects the license features the user is entitled to. It pairs each Product with its license,
 * adds the main license, groups products by license and keeps pro licenses only. It then merges
 * the features the extractor yields for each group into one set.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Core.Enums;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing.Features
{
    [ExportEx(typeof(ILicenseFeatureCollector))]
    internal class LicenseFeatureCollector : ILicenseFeatureCollector
    {
        private readonly ILicenseProvider _licenseProvider;
        private readonly ILicenseFeatureExtractor _licenseFeatureExtractor;

        public LicenseFeatureCollector(
            ILicenseProvider licenseProvider,
            ILicenseFeatureExtractor licenseFeatureExtractor)
        {
            _licenseProvider = licenseProvider;
            _licenseFeatureExtractor = licenseFeatureExtractor;
        }

        public ISet<LicenseFeature> CollectFeatures()
        {
            // The main license enters with a null product, so it can join a group without adding a
            // product. For example, if Speedup's license and the main license compare equal, they
            // form one group whose products are {Speedup}.
            var licenses =
                EnumValues
                    .GetAll<Product>()
                    .Select(product => ((Product?) product, _licenseProvider.GetLicense(product)))
                    .Append((null, _licenseProvider.GetMainLicense()))
                    .GroupBy(tuple => tuple.Item2, tuple => tuple.Item1)
                    .Where(group => group.Key.IsPro());

            var features = licenses.SelectMany(group =>
                _licenseFeatureExtractor.ExtractFeatures(group.Key, group.NonNull().ToHashSet()));

            return features.ToHashSet();
        }
    }
}
