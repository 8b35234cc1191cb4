/*
 * Read-only row view model for one app rule. It copies the id, path, description, trust level and
 * action from a Rule at construction; only RuleActionState is editable, through its own Value.
 */
using Dalrotia.Spotlight.Common.Interface;
using Prism.Mvvm;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList
{
    public sealed class AppRuleItemViewModel : BindableBase, IAppRuleItemViewModel
    {
        private readonly ITranslator _translator;
        private RuleActionState _currentRuleAction;

        public AppRuleItemViewModel(Rule rule, ITranslator translator)
        {
            _translator = translator;

            RuleId = rule.Id;
            AppPath = rule.AppPath;
            Name = rule.Description;
            TrustLevel = rule.TrustLevel;
            RuleActionState = new RuleActionState(rule.RuleAction);
            // IsBlockedOnce is fixed from the original action, so it does not follow later
            // drop-down changes.
            IsBlockedOnce = rule.RuleAction == RuleAction.BlockOnce;
        }

        public string RuleId { get; }

        public string AppPath { get; }

        public string Name { get; }

        public TrustLevel TrustLevel { get; }

        public bool IsBlockedOnce { get; }

        /// <summary>
        /// Any trust level other than the enum's default picks the trusted tooltip; the text is
        /// translated on every read.
        /// </summary>
        public string BlockedOnceToolTip => TrustLevel != default(TrustLevel)
            ? _translator.Translate("FirewallAppRulesTrustedCurrentlyBlockedTooltip")
            : _translator.Translate("FirewallAppRulesCurrentlyBlockedTooltip");

        public RuleActionState RuleActionState
        {
            get => _currentRuleAction;
            private set => SetProperty(ref _currentRuleAction, value);
        }

        /// <summary>
        /// Re-raises change notifications so bindings re-read the trust level and re-translate the
        /// tooltip.
        /// </summary>
        public void RaiseTranslatablePropertiesChanged()
        {
            base.RaisePropertyChanged(nameof(TrustLevel));
            base.RaisePropertyChanged(nameof(BlockedOnceToolTip));
        }
    }
}
