/*
 * Turns user actions on the IP rule list into firewall model calls, adding modal confirmation
 * dialogs and telemetry events. Most actions open a dialog through the message box and continue in
 * a callback that does nothing unless the dialog returns Ok; inline action changes skip the dialog
 * and go straight to the model. The add/edit dialog is one shared view model that is rebound
 * before each show, so the callbacks read the user's input from it rather than from the command
 * argument. When an added IP already has a rule, the same dialog is shown again with that result
 * bound.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList
{
    using System;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Core.Foundation;
    using Dalrotia.Spotlight.Core.Telemetry;
    using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
    using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
    using DryIocAttributes;
    using Prism.Commands;

    [ExportEx(typeof(IIpRuleActionHandler))]
    internal class IpRuleActionHandler : IIpRuleActionHandler
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        /// <summary>
        /// Single shared instance: AddRule binds it, and whichever callback the dialog invokes
        /// reads RuleId, IpAddress and RuleAction back from it.
        /// </summary>
        private readonly IAddIpRuleViewModel _addRuleViewModel;
        private readonly IFactory<RemoveAppRuleViewModel> _removeAppRuleViewModelFactory;
        private readonly IFactory<ClearRulesViewModel> _clearRulesViewModelFactory;
        private readonly IMessageBox _messageBox;
        private readonly ITelemetry _telemetry;
        private readonly ITranslator _translator;
        private readonly IUiThreadDispatcher _uiDispatcher;

        public IpRuleActionHandler(
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            IAddIpRuleViewModel addRuleViewModel,
            IFactory<RemoveAppRuleViewModel> removeAppRuleViewModelFactory,
            IFactory<ClearRulesViewModel> clearRulesViewModelFactory,
            IMessageBox messageBox,
            ITelemetry telemetry,
            ITranslator translator,
            IUiThreadDispatcher uiDispatcher)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _addRuleViewModel = addRuleViewModel;
            _removeAppRuleViewModelFactory = removeAppRuleViewModelFactory;
            _clearRulesViewModelFactory = clearRulesViewModelFactory;
            _messageBox = messageBox;
            _telemetry = telemetry;
            _translator = translator;
            _uiDispatcher = uiDispatcher;

            // No can-execute predicate is given, so the commands stay enabled and each handler
            // guards its own argument.
            AddCommand = new DelegateCommand<IIpRuleActionContainer>(AddRule);
            UpdateCommand = new DelegateCommand<IIpRuleActionContainer>(UpdateRule);
            RemoveCommand = new DelegateCommand<IIpRuleActionContainer>(RemoveRule);
            RemoveAllCommand = new DelegateCommand(RemoveAllRules);
        }

        public ICommand AddCommand { get; }

        public ICommand UpdateCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand RemoveAllCommand { get; }

        private void AddRule(IIpRuleActionContainer item)
        {
            // A null item or empty RuleId means a new rule; any other id means editing an existing
            // one in the same dialog. For example, RuleId "" routes the Ok result to
            // ProceedAddRule.
            var isCreateNewRule = string.IsNullOrEmpty(item?.RuleId);
            _addRuleViewModel.Bind(item?.RuleId, item?.IpAddress);
            Action<ModalDialogResultEventArgs> resultCallback = isCreateNewRule ? ProceedAddRule : ProceedUpdateRule;
            _messageBox.Show(_addRuleViewModel, resultCallback);
        }

        private void ProceedAddRule(ModalDialogResultEventArgs dialogArgs)
        {
            // Cancel, or Ok with no action chosen, ends here before telemetry or any model call.
            if (dialogArgs.Result != ModalDialogResult.Ok || !_addRuleViewModel.RuleAction.HasValue)
            {
                return;
            }

            // The event is sent before AddIpRule, so it is recorded even when the IP turns out to
            // be a duplicate.
            TrackRuleCreated(isCustomIpAddress: true, _addRuleViewModel.RuleAction.Value);
            switch (_firewallModel.AddIpRule(_addRuleViewModel.IpAddress, _addRuleViewModel.RuleAction.Value))
            {
                case AddIpRuleResult.Success:
                    _proxyViewModel.ShowIpRulesListPage();
                    break;

                // Result values not matched by this switch fall out with no page change and no
                // message.
                case AddIpRuleResult.RuleAlreadyAdded:
                    // Rebinding with a null id keeps the dialog in create mode while keeping the
                    // typed IP and chosen action and passing the duplicate result for the dialog
                    // to display.
                    _addRuleViewModel.Bind(null, _addRuleViewModel.IpAddress, _addRuleViewModel.RuleAction, AddIpRuleResult.RuleAlreadyAdded);
                    // BeginInvoke queues the reshow until after the current dialog callback
                    // returns. The callback is ProceedAddRule again, so the loop continues until
                    // success, cancel or another result.
                    _uiDispatcher.BeginInvoke(() => { _messageBox.Show(_addRuleViewModel, ProceedAddRule); });
                    break;
            }
        }

        private void ProceedUpdateRule(ModalDialogResultEventArgs dialogArgs)
        {
            if (dialogArgs.Result != ModalDialogResult.Ok || !_addRuleViewModel.RuleAction.HasValue)
            {
                return;
            }

            // Edits report Is Custom IP as false. Only the rule id and action reach UpdateIpRule,
            // so the IP bound into the dialog is not sent to the model.
            TrackRuleCreated(isCustomIpAddress: false, _addRuleViewModel.RuleAction.Value);
            if (_firewallModel.UpdateIpRule(_addRuleViewModel.RuleId, _addRuleViewModel.RuleAction.Value))
            {
                _proxyViewModel.ShowIpRulesListPage();
            }
        }

        private void UpdateRule(IIpRuleActionContainer item)
        {
            // Skips items without pending state and state already applied, so choosing the current
            // action again sends no event and no update.
            if (item?.RuleActionState == null || item.RuleActionState.IsApplied)
            {
                return;
            }

            _telemetry.CreateEvent("Spotlight Firewall Intruder Protection Rule Changed")
                .WithProperty("Rule Type", GetTelemetryRuleAction(item.RuleActionState.Value))
                .Send();
            // Telemetry has already gone out by this point. On failure, Reset reverts the item's
            // pending action state.
            if (!_firewallModel.UpdateIpRule(item.RuleId, item.RuleActionState.Value))
            {
                item.RuleActionState.Reset();
            }
        }

        private void RemoveRule(IIpRuleActionContainer item)
        {
            if (item == null)
            {
                return;
            }

            // The lambda captures item so the confirmation callback knows which rule to remove.
            _messageBox.Show(
                _removeAppRuleViewModelFactory.Create(),
                _translator.Translate("FirewallIpRulesRemoveDialogTitle"),
                _translator.Translate("FirewallIpRulesRemoveDialogSubTitle"),
                (args) => { ProceedRemoveRule(item, args); });
        }

        private void ProceedRemoveRule(IIpRuleActionContainer item, ModalDialogResultEventArgs dialogArgs)
        {
            if (dialogArgs.Result != ModalDialogResult.Ok)
            {
                return;
            }

            _telemetry.CreateEvent("Spotlight Firewall Intruder Protection Rule Removed")
                .WithProperty("Rule Type", GetTelemetryRuleAction(item.RuleActionState.Value))
                .Send();
            _firewallModel.RemoveIpRule(item.RuleId);
        }

        private void RemoveAllRules()
        {
            _messageBox.Show(
                _clearRulesViewModelFactory.Create(),
                _translator.Translate("FirewallSdkRemoveAllRulesDialogTitle"),
                _translator.Translate("FirewallSdkRemoveAllRulesDialogSubtitle"),
                ProceedRemoveAllIpRules);
        }

        /// <summary>
        /// Only Ok clears the rules; any other dialog result leaves them untouched.
        /// </summary>
        private void ProceedRemoveAllIpRules(ModalDialogResultEventArgs args)
        {
            if (args.Result != ModalDialogResult.Ok)
            {
                return;
            }

            _telemetry.CreateEvent("Spotlight Firewall Intruder Protection Rules Cleared").Send();
            _firewallModel.ClearIpRules();
        }

        /// <summary>
        /// Mode is always sent as "Manual"; Is Custom IP is true from the add path and false from
        /// the update path.
        /// </summary>
        private void TrackRuleCreated(bool isCustomIpAddress, RuleAction ruleAction)
        {
            _telemetry.CreateEvent("Spotlight Firewall Intruder Protection Rule Created")
                .WithProperty("Rule Type", GetTelemetryRuleAction(ruleAction))
                .WithOptionalProperty("Is Custom IP", isCustomIpAddress)
                .WithProperty("Mode", "Manual")
                .Send();
        }

        private static string GetTelemetryRuleAction(RuleAction action)
        {
            // Known actions map to fixed lowercase labels. Any other enum value falls back to its
            // ToString name, so a new action still produces a readable property.
            switch (action)
            {
                case RuleAction.Allow:
                    return "allow";
                case RuleAction.Block:
                    return "block";
                case RuleAction.BlockOnce:
                    return "block once";
                default:
                    return action.ToString();
            }
        }
    }
}
