/*
 * Clears the stored campaign history; it takes no arguments and returns nothing.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging.FlowReset
{
    interface ICampaignHistoryCleaner
    {
        void Clear();
    }
}
