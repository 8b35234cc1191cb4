/*
 * Handles add, update, remove and clear actions on app firewall rules, exposed as four commands
 * for binding. Every action except a trusted or already-confirmed update first shows a modal
 * dialog through IMessageBox. It continues in a Proceed callback only when the result is Ok.
 * Confirmed actions record telemetry and then call IFirewallModel. A failed update rolls the
 * item's RuleActionState back to its original value, so the displayed action matches the stored
 * rule.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Utils;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Telemetry;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList
{
    [ExportEx(typeof(IAppRuleActionHandler), IfAlreadyExported.Throw)]
    internal class AppRuleActionHandler : IAppRuleActionHandler
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly IAddAppRuleViewModel _addAppRuleViewModel;
        private readonly IFactory<AllowAppConfirmationViewModel> _allowAppConfirmationViewModelFactory;
        private readonly IFactory<RemoveAppRuleViewModel> _removeAppRuleViewModelFactory;
        private readonly IFactory<ClearRulesViewModel> _clearRulesViewModelFactory;
        private readonly IMessageBox _messageBox;
        private readonly IFirewallTelemetry _telemetry;
        private readonly ITranslator _translator;

        public AppRuleActionHandler(IFirewallModel firewallModel, IFirewallProxyViewModel proxyViewModel,
            IAddAppRuleViewModel addAppRuleViewModel, IFactory<AllowAppConfirmationViewModel> allowAppConfirmationViewModelFactory,
            IFactory<RemoveAppRuleViewModel> removeAppRuleViewModelFactory, IFactory<ClearRulesViewModel> clearRulesViewModelFactory,
            IMessageBox messageBox, IFirewallTelemetry telemetry, ITranslator translator)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _addAppRuleViewModel = addAppRuleViewModel;
            _allowAppConfirmationViewModelFactory = allowAppConfirmationViewModelFactory;
            _removeAppRuleViewModelFactory = removeAppRuleViewModelFactory;
            _clearRulesViewModelFactory = clearRulesViewModelFactory;
            _messageBox = messageBox;
            _telemetry = telemetry;
            _translator = translator;

            // The generic commands receive the bound item as their parameter, and the handlers
            // ignore a null item.
            AddCommand = new DelegateCommand<IRuleActionContainer>(AddAppRule);
            UpdateCommand = new DelegateCommand<IRuleActionContainer>(UpdateAppRule);
            RemoveCommand = new DelegateCommand<IRuleActionContainer>(RemoveAppRule);
            RemoveAllCommand = new DelegateCommand(RemoveAllRules);
        }

        public ICommand AddCommand { get; }

        public ICommand UpdateCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand RemoveAllCommand { get; }

        /// <summary>
        /// Binds the shared add-rule dialog view model to the item, then shows it; the callback
        /// reads the user's chosen action back from that same instance.
        /// </summary>
        private void AddAppRule(IRuleActionContainer item)
        {
            if (item == null)
                return;

            _addAppRuleViewModel.Bind(item.RuleId, item.AppPath, item.Name);
            _messageBox.Show(_addAppRuleViewModel, args => ProceedAddAppRule(item, args));
        }

        private void ProceedAddAppRule(IRuleActionContainer item, ModalDialogResultEventArgs dialogArgs)
        {
            // Cancelling, or confirming without picking an action, leaves the rules unchanged.
            if (dialogArgs.Result != ModalDialogResult.Ok || !_addAppRuleViewModel.RuleAction.HasValue)
                return;
            // Telemetry is recorded before AddRule, whether or not the add succeeds. The rules
            // list page is shown only when AddRule returns true.
            _telemetry.TrackAppRuleCreated(item.Name, _addAppRuleViewModel.RuleAction.Value, Mode.Integrated);
            if (_firewallModel.AddRule(_addAppRuleViewModel.AppPath, _addAppRuleViewModel.RuleAction.Value))
                _proxyViewModel.ShowRulesListPage();
        }

        /// <summary>
        /// Runs after the drop-down changes RuleActionState. Example: an untrusted app's rule going
        /// from Block to Allow puts the state in Unconfirmed, so a confirmation dialog is shown.
        /// Going from Allow to Block puts it in Applying, so it is applied at once.
        /// </summary>
        private void UpdateAppRule(IRuleActionContainer item)
        {
            // Nothing to do when the item or its state is null, or when the value was set back to
            // the original (Applied).
            if (item?.RuleActionState == null || item.RuleActionState.IsApplied)
                return;

            if (item.TrustLevel == TrustLevel.Trusted || item.RuleActionState.IsConfirmed)
            {
                UpdateAppRuleAction(item);
                return;
            }

            _messageBox.Show(
                _allowAppConfirmationViewModelFactory.Create(),
                _translator.Translate("FirewallAllowAppConfirmationTitle"),
                _translator.TranslateFormat("FirewallAllowAppConfirmationSubTitle", item.Name),
                args => ProceedUpdateAppRule(item, args)
            );
        }

        private void ProceedUpdateAppRule(IRuleActionContainer item, ModalDialogResultEventArgs dialogArgs)
        {
            if (dialogArgs.Result != ModalDialogResult.Ok)
            {
                // Reset restores the original action, reverting the drop-down after a declined
                // confirmation.
                item.RuleActionState.Reset();
                return;
            }

            UpdateAppRuleAction(item);
        }

        /// <summary>
        /// Shared by the direct and confirmed paths; a false result from UpdateRule reverts the
        /// state.
        /// </summary>
        private void UpdateAppRuleAction(IRuleActionContainer item)
        {
            _telemetry.TrackAppRuleChanged(item.Name, item.RuleActionState.Value);
            if (!_firewallModel.UpdateRule(item.RuleId, item.RuleActionState.Value))
                item.RuleActionState.Reset();
        }

        /// <summary>
        /// Asks for confirmation before removing; the item is captured in the callback so the right
        /// rule id is removed.
        /// </summary>
        private void RemoveAppRule(IRuleActionContainer item)
        {
            if (item == null)
                return;

            _messageBox.Show(
                _removeAppRuleViewModelFactory.Create(),
                _translator.Translate("FirewallAppRulesActionRemoveDialogTitle"),
                _translator.Translate("FirewallAppRulesActionRemoveDialogSubtitle"),
                args => ProceedRemoveAppRule(item, args)
                );
        }

        private void ProceedRemoveAppRule(IRuleActionContainer item, ModalDialogResultEventArgs dialogArgs)
        {
            if (dialogArgs.Result != ModalDialogResult.Ok)
                return;

            _telemetry.TrackAppRuleRemoved(item.Name, item.RuleActionState.Value);
            _firewallModel.RemoveRule(item.RuleId);
        }

        /// <summary>
        /// Clearing all rules needs no item, so the Proceed method takes only the dialog result and
        /// is passed as a method group.
        /// </summary>
        private void RemoveAllRules()
        {
            _messageBox.Show(
                _clearRulesViewModelFactory.Create(),
                _translator.Translate("FirewallSdkRemoveAllRulesDialogTitle"),
                _translator.Translate("FirewallSdkRemoveAllRulesDialogSubtitle"),
                ProceedRemoveAllAppRules
            );
        }

        private void ProceedRemoveAllAppRules(ModalDialogResultEventArgs args)
        {
            if (args.Result != ModalDialogResult.Ok)
                return;

            _telemetry.TrackAppRulesCleared();
            _firewallModel.ClearRules();
        }
    }
}
