/*
 * Applies the one-time discount lifetime to the "cascading_avpro" campaign with a 30-day window.
 * It is met while the campaign was never shown or was last shown within 30 days, and active while
 * never shown or last shown within 7 days.
 */
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    [ExportEx(typeof(IUpsellToAvProLifetimeCondition))]
    [ExportEx(typeof(IUpsellToAvProLifetime))]
    internal sealed class UpsellToAvProLifetime : OneTimeDiscountLifetime, IUpsellToAvProLifetime, IUpsellToAvProLifetimeCondition
    {
        public UpsellToAvProLifetime(ICampaignHistory history) : base("cascading_avpro", 30, history) { }
    }
}
