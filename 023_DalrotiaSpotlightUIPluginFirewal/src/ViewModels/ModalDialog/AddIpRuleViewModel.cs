using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The add or edit dialog of an IP rule: the user enters the address and picks the action; Add
    /// closes with Ok, Cancel with Cancel. One instance is shared by everything that opens the
    /// dialog.
    /// </summary>
    [ExportEx(typeof(IAddIpRuleViewModel))]
    internal sealed class AddIpRuleViewModel : ModalDialogViewModelBase, IAddIpRuleViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;
        private string _ruleId;
        private string _ipAddress;
        private RuleAction? _ruleAction;
        private AddIpRuleResult? _addResult;

        public AddIpRuleViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "FirewallIpRulesAddDialogTitle";
            ContentLocId = "FirewallIpRulesAddDialogSubtitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Add",
                    Command = AddCommand,
                    CaptionLocId = "FirewallIpRulesAddDialogAdd",
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelCommand,
                    CaptionLocId = "FirewallIpRulesAddDialogCancel",
                    Style = ButtonStyle.Secondary
                }
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public string RuleId
        {
            get => _ruleId;
            private set => SetProperty(ref _ruleId, value);
        }

        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        public RuleAction? RuleAction
        {
            get => _ruleAction;
            set => SetProperty(ref _ruleAction, value);
        }

        /// <summary>
        /// The result of the last attempt to add the address, shown when the dialog opens again
        /// (RuleAlreadyAdded); null on a fresh opening.
        /// </summary>
        public AddIpRuleResult? AddResult
        {
            get => _addResult;
            private set => SetProperty(ref _addResult, value);
        }

        public ICommand AddCommand => GetCommand(nameof(AddCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok)));

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Cancel)));

        public void Bind(string id, string ipAddress, RuleAction? ruleAction = null, AddIpRuleResult? addResult = null)
        {
            RuleId = id;
            IpAddress = ipAddress;
            RuleAction = ruleAction;
            AddResult = addResult;
        }
    }
}
