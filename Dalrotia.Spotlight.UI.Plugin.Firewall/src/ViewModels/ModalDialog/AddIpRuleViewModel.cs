using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The add or edit dialog of an IP rule: the user enters the address and picks the action; Add
    /// closes with Ok, Cancel with Cancel. One instance is shared by everything that opens the
    /// dialog.
    /// </summary>
    [ExportEx(typeof(IAddIpRuleViewModel))]
    internal sealed class AddIpRuleViewModel : AddRuleViewModelBase, IAddIpRuleViewModel
    {
        private string _ipAddress;
        private AddIpRuleResult? _addResult;

        public AddIpRuleViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "FirewallIpRulesAddDialogTitle", "FirewallIpRulesAddDialogSubtitle",
                "FirewallIpRulesAddDialogAdd", "FirewallIpRulesAddDialogCancel")
        {
        }

        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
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

        public void Bind(string id, string ipAddress, RuleAction? ruleAction = null, AddIpRuleResult? addResult = null)
        {
            RuleId = id;
            IpAddress = ipAddress;
            RuleAction = ruleAction;
            AddResult = addResult;
        }
    }
}
