/*
 * Derives license features from one license together with the set of products available.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;

namespace Dalrotia.Spotlight.Service.Licensing.Features
{
    internal interface ILicenseFeatureExtractor
    {
        IEnumerable<LicenseFeature> ExtractFeatures(LicenseInformation license, ISet<Product> products);
    }
}
