/*
 * Four states, with Disabled first, so it is the enum's default value 0.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance
{
    public enum TradeComplianceStatus
    {
        Disabled,

        Loading,

        Error,

        Enabled
    }
}
