/*
 * Outcomes of adding an IP rule; the members after Error take implicit values 3 through 6.
 */
namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    public enum AddIpRuleResult
    {
        Success = 0,
        InvalidAddress = 1,
        Error = 2,
        IpRangeIsInvalid,
        ValidationFailed,
        RuleAlreadyAdded,
        AlreadyExist
    }
}
