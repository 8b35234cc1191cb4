/*
 * Gathers license features into a set, so each feature appears once.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Licensing;

namespace Dalrotia.Spotlight.Service.Licensing.Features
{
    internal interface ILicenseFeatureCollector
    {
        ISet<LicenseFeature> CollectFeatures();
    }
}
