/*
 * Shows modal dialogs, picked either as a predefined MessageBoxDialog kind or as a view model,
 * each optionally with a message and content text. Every Show overload takes an optional callback
 * that receives a ModalDialogResultEventArgs when the dialog closes. While a dialog is open,
 * UpdateContent replaces its content text, and Close ends it, the second overload with an explicit
 * ModalDialogResult and a flag for dropping that text.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.EventArgs;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    /// <summary>
    /// Sixteen distinct dialog kinds valued 0 to 15; the last six names are aliases, five of
    /// RestartNeeded (4) and one of Password (6).
    /// </summary>
    public enum MessageBoxDialog
    {
        Ok,
        YesNo,
        Warning,
        Error,
        RestartNeeded,
        RestartCountdown,
        Password,
        Custom,
        PartnerCode,
        SecondarySmall,
        TripleOptions,
        ConfirmationCancel,
        CancelRepairConfirmation,
        DriverUpdaterGoPrime,
        CancelSoftwareUpdatesDialog,
        SelectConfirm,
        DialogRestartRequired = RestartNeeded,
        RestartAfterSmartScan = RestartNeeded,
        RestartRequired = RestartNeeded,
        InputPassword = Password,
        Reboot = RestartNeeded,
        RestartSoftwareUpdater = RestartNeeded
    }

    public interface IMessageBox
    {
        void Show(MessageBoxDialog dialog, System.Action<ModalDialogResultEventArgs>? onClose = null);
        /// <summary>
        /// onClose receives the user's choice; it is optional, and the dialog can be shown without
        /// a callback.
        /// </summary>
        void Show(MessageBoxDialog dialog, string message, string? content = null, System.Action<ModalDialogResultEventArgs>? onClose = null);

        /// <summary>
        /// Same shapes as the two overloads above, with a view model in place of a MessageBoxDialog
        /// value.
        /// </summary>
        void Show(IViewModel viewModel, System.Action<ModalDialogResultEventArgs>? onClose = null);
        void Show(IViewModel viewModel, string message, string? content = null, System.Action<ModalDialogResultEventArgs>? onClose = null);

        /// <summary>
        /// Both texts default to empty strings rather than null, unlike the content parameter of
        /// Show.
        /// </summary>
        void ShowError(string message = "", string content = "");
        void UpdateContent(string content);
        /// <summary>
        /// This overload takes no result and no clear flag; the overload below passes both
        /// explicitly.
        /// </summary>
        void Close();
        /// <summary>
        /// shouldClearContent decides whether the text set by UpdateContent is dropped.
        /// </summary>
        void Close(ModalDialogResult modalResult, bool shouldClearContent);
    }
}
