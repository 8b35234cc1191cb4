/*
 * Returns all license features in one response. FeaturesUpdated carries only DefaultArgs, so a
 * listener fetches the new set with GetAllFeatures.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ILicenseFeatureService
    {
        event EventHandler<DefaultArgs> FeaturesUpdated; 
        
        LicenseFeatureResponse GetAllFeatures();
    }
}
