/*
 * Answers license feature queries one at a time or as a set, and raises Updated, after which
 * callers can query again.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Licensing
{
    public interface ILicenseFeatureProvider
    {
        event EventHandler Updated;

        bool HasFeature(LicenseFeature feature);

        ISet<LicenseFeature> GetAllFeatures();
    }
}
