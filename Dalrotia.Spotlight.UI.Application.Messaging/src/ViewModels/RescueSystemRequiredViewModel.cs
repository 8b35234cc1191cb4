/*
 * Backs a security-warning notification that offers rescue-medium instructions, an optional
 * details section and a close that needs confirmation. Every close request passes through
 * OnClosing. Until the close is confirmed, the request is refused and a confirmation dialog is
 * shown. Choosing Skip there marks the close as confirmed and requests it again, which then goes
 * through. Going back leaves the window open with the flag unchanged.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class RescueSystemRequiredViewModel : BuiltinContentViewModel, IClosingAware
    {
        private readonly ITranslator _translator;
        private readonly IMessageBox _messageBox;
        private bool _showDetails;
        /// <summary>
        /// Set only by the dialog callback and never cleared, so after one confirmation every later
        /// close goes through without asking.
        /// </summary>
        private bool _closeConfirmed;


        public RescueSystemRequiredViewModel(IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslator translator,
            IMessageBox messageBox)
            : base(windowPositioner, model, 292, 440)
        {
            _translator = translator;
            _messageBox = messageBox;

            OpenInstructionsCommand = new AsyncCommand(OpenInstructions);
            // Only reveals the details; nothing here hides them again or resizes the window.
            MoreDetailsCommand = new DelegateCommand(() => ShowDetails = true);
            CloseCommand = new DelegateCommand(RequestClose);
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translator.Translate("NotificationTitleSecurityWarning");

        public bool ShowDetails
        {
            get { return _showDetails; }
            set { SetProperty(ref _showDetails, value); }
        }

        public ICommand OpenInstructionsCommand { get; }

        public ICommand MoreDetailsCommand { get; }

        public ICommand CloseCommand { get; }
        
        public CloseInterceptionResult OnClosing()
        {
            // This method intercepts calls to request for close and shows a confirmation box with the
            // user making the final call.
            //
            // It has a guard to prevent the repeated loop to the last invocation of request for close

            if (_closeConfirmed)
            {
                return CloseInterceptionResult.Continue;
            }

            ConfirmClose();
            // Refusing keeps the window open while the confirmation dialog is up.
            return CloseInterceptionResult.Cancel;
        }

        private async Task OpenInstructions()
        {
            // The language is read when the command runs, so a language change after construction
            // is honoured.
            await Model.OpenRescueMediumInstructionsAsync(Message, _translator.CurrentLanguage);
        }

        private void ConfirmClose()
        {
            _messageBox.Show(GetViewModel<CancelRepairConfirmationViewModel>(),
                _translator.Translate("NotificationCancelRepairConfirmationTitle"),
                _translator.Translate("NotificationCancelRepairConfirmationDetails"),
                args =>
                {
                    // Only cancelling the repair (Skip) closes; going back leaves the window open,
                    // and the next close attempt asks again.
                    if (args.Result == ModalDialogResult.Skip)
                    {
                        // The flag is set before RequestClose so that the re-entrant OnClosing
                        // returns Continue instead of showing the dialog again.
                        _closeConfirmed = true;
                        RequestClose();
                    }
                });
        }
    }
}
