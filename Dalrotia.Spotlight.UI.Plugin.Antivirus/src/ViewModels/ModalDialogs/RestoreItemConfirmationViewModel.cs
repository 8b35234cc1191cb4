using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.ModalDialogs
{
    /// <summary>
    /// Asks whether the selected quarantine items are to be restored: the primary button closes with Yes, which the caller
    /// takes as confirmation; Cancel closes with No.
    /// </summary>
    [ExportEx]
    public class RestoreItemConfirmationViewModel : ConfirmationDialogViewModelBase
    {
        public RestoreItemConfirmationViewModel()
            : base("AID_Restore", "AvQuarantineRestore")
        {
        }
    }
}
