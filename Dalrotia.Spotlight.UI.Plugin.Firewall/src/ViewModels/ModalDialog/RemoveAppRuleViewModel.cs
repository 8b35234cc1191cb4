using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// Asks before an app or IP rule is removed; the removal runs only on Ok.
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class RemoveAppRuleViewModel : ConfirmationViewModelBase
    {
        public RemoveAppRuleViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "AID_Remove", "FirewallAppRulesActionRemoveDialogProceed",
                "FirewallAppRulesActionRemoveDialogCancel")
        {
        }
    }
}
