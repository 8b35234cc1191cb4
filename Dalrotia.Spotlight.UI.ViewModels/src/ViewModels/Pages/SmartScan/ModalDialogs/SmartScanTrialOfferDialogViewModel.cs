/*
 * Serves a trial-offer modal dialog whose two commands close it by raising DialogClosed:
 * GetTrialCommand reports ButtonConfirmed and CloseCommand reports ButtonClosed, both with a null
 * payload. The dialog holds no other state, and the reaction to either result is left to
 * DialogClosed subscribers.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    [ExportEx, TransientReuse]
    public class SmartScanTrialOfferDialogViewModel : BindableBase, IModalDialog
    {
        public event EventHandler<ModalDialogResultEventArgs> DialogClosed;
        public ICommand GetTrialCommand { get; }
        public ICommand CloseCommand { get; }

        public SmartScanTrialOfferDialogViewModel()
        {
            GetTrialCommand = new DelegateCommand(ReportGetTrial);
            CloseCommand = new DelegateCommand(ReportClose);
        }

        private void ReportClose()
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            DialogClosed?.Invoke(this,
                new ModalDialogResultEventArgs(UI.Common.EventArgs.ModalDialogResult.ButtonClosed, null));
        }

        private void ReportGetTrial()
        {
            DialogClosed?.Invoke(this,
                new ModalDialogResultEventArgs(UI.Common.EventArgs.ModalDialogResult.ButtonConfirmed, null));
        }
    }
}
