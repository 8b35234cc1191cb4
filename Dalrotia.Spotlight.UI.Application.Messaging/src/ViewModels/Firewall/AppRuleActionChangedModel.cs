/*
 * Represents a firewall rule change for one application as a name plus an allowed or blocked
 * state, and maps that state to the localization IDs a notification shows. Instances come only
 * from the Blocked and Allowed factories. Each ID property returns its Allowed key when the state
 * is ActionState.Allowed and its Blocked key in every other case.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    internal class AppRuleActionChangedModel : IAppRuleActionChangedModel
    {
        private readonly ActionState _state;

        /// <summary>
        /// Private so that the state can only be set through the two factory methods below.
        /// </summary>
        private AppRuleActionChangedModel(string name, ActionState state)
        {
            Name = name;
            _state = state;
        }

        public static AppRuleActionChangedModel Blocked(string name) => new AppRuleActionChangedModel(name, ActionState.Blocked);

        public static AppRuleActionChangedModel Allowed(string name) => new AppRuleActionChangedModel(name, ActionState.Allowed);

        public string Name { get; }

        public string SubTitleLocId => _state == ActionState.Allowed
                                           ? "FirewallNotificationAppAllowedTitle"
                                           : "FirewallNotificationAppBlockedTitle";

        public string DescriptionLocId => _state == ActionState.Allowed
                                              ? "FirewallNotificationAppAllowedSubtitle"
                                              : "FirewallNotificationAppBlockedSubtitle";

        public string ManageRulesLocId => _state == ActionState.Allowed
                                              ? "FirewallNotificationAppAllowedManageRulesAction"
                                              : "FirewallNotificationAppBlockedManageRulesAction";

        private enum ActionState
        {
            Blocked,
            Allowed
        }
    }
}
