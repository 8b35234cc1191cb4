/*
 * Holds the rule state that app and IP rules share: id, action state and blocked-once flag.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces
{
    internal interface IRuleActionContainerBase
    {
        string RuleId { get; }
        RuleActionState RuleActionState { get; }
        bool IsBlockedOnce { get; }
    }
}
