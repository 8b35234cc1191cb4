using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// Asks before all app or IP rules are removed; they are cleared only on Ok.
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class ClearRulesViewModel : ConfirmationViewModelBase
    {
        public ClearRulesViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "AID_RemoveAll", "FirewallSdkRemoveAllRulesDialogRemoveAllBtn",
                "FirewallSdkRemoveAllRulesDialogCancelBtn")
        {
        }
    }
}
