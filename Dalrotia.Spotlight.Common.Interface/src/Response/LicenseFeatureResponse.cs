/*
 * Response carrying an array of license features alongside the base status.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Licensing;

    [Serializable]
    public class LicenseFeatureResponse : DefaultResponse
    {
        public LicenseFeature[] Features{ get; set; }
    }
}
