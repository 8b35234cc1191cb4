using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Utils
{
    /// <summary>
    /// Asks before an app that is not trusted is allowed; the rule changes only on Ok.
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class AllowAppConfirmationViewModel : ConfirmationViewModelBase
    {
        public AllowAppConfirmationViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "AID_Allow", "FirewallAllowAppConfirmationDialogAllowButton",
                "FirewallAllowAppConfirmationDialogCancelButton")
        {
        }
    }
}
