using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    /// <summary>
    /// The real-time protection upsell banner shows while the product feature set has RtpBanner.
    /// The feature set is read on each call and announces no change, so Changed is not raised.
    /// The banner adds no query parameters of its own to the upsell page.
    /// </summary>
    [ExportEx(typeof(IRtpBannerContext))]
    public class RtpBannerContext : IRtpBannerContext
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public RtpBannerContext(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public event EventHandler Changed;

        public bool IsActive => _featureSet.Contains(nameof(Features.Features.RtpBanner)) == true;

        public IReadOnlyDictionary<string, string> GetQueryParams(RtpBannerSource source) => new Dictionary<string, string>();
    }
}
