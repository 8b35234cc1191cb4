/*
 * Applies the one-time discount lifetime rules to the "discount_2" campaign with a 30-day activity
 * window. The class is exported under both the lifetime and the lifetime-condition interfaces.
 */
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime
{
    [ExportEx(typeof(IDiscountTwoLifetimeCondition))]
    [ExportEx(typeof(IDiscountTwoLifetime))]
    internal sealed class DiscountTwoLifetime : OneTimeDiscountLifetime, IDiscountTwoLifetime, IDiscountTwoLifetimeCondition
    {
        public DiscountTwoLifetime(ICampaignHistory campaignHistory) : base("discount_2", 30, campaignHistory) { }
    }
}
