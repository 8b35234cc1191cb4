/*
 * Enables weekly marketing notifications only for users on a free license who also have an active
 * campaign for this trigger. The check runs every time Configuration.Enabled is read, so it
 * follows license and campaign changes as they happen.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    [ExportEx(typeof(IMarketingTriggerCriteria))]
    internal sealed class MarketingTriggerCriteria : IMarketingTriggerCriteria
    {
        private readonly ILicenseProvider _licenseProvider;
        private readonly ICampaignProvider _campaignProvider;
        private readonly Trigger _trigger;

        public MarketingTriggerCriteria(
            ILicenseProvider licenseProvider,
            ICampaignProvider campaignProvider,
            Trigger trigger)
        {
            _licenseProvider = licenseProvider;
            _campaignProvider = campaignProvider;
            _trigger = trigger;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the campaign lookup happens only when the license
        /// check passes.
        /// </summary>
        public bool Evaluate() => HasFreeLicense() && HasActiveCampaigns();

        private bool HasFreeLicense()
        {
            var licenseInfo = _licenseProvider.GetMainLicense();

            // A license counts as free here only when it is neither pro nor the fallback free
            // license.
            return !licenseInfo.IsPro() && !licenseInfo.IsFallbackFree();
        }

        private bool HasActiveCampaigns()
        {
            return _campaignProvider.GetActiveCampaign(_trigger).HasValue();
        }
    }
}
