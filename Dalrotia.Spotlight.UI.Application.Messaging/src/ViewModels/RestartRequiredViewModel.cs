/*
 * Backs a restart-required notification with a two-step close. The first close request is refused
 * and switches the view to the restart-canceled texts. The next one asks the model to cancel the
 * restart and, once that task has finished, closes for real. The restart command restarts through
 * the model and then closes. _allowClosing is the one switch that lets RequestClose pass
 * OnClosing, and it is set only right before those final RequestClose calls.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class RestartRequiredViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware, IClosingAware
    {
        private readonly ITranslator _translator;
        /// <summary>
        /// Only matters once the restart is canceled, where it selects the short description.
        /// </summary>
        private readonly bool _isSecondNotification;
        private bool _restartCanceled;
        private bool _allowClosing;


        public RestartRequiredViewModel(
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslator translator,
            bool isSecondNotification)
            : base(windowPositioner, model, 292, 440)
        {
            _translator = translator;
            _isSecondNotification = isSecondNotification;

            RestartCommand = new AsyncCommand(Restart);
            CloseCommand = new DelegateCommand(RequestClose);
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translator.Translate("NotificationTitleSecurityWarning");

        public string Subtitle => !RestartCanceled ? _translator.Translate("NotificationHeaderRestartNow") : _translator.Translate("NotificationHeaderRestart");

        /// <summary>
        /// There are three texts: not canceled gives the restart-now text, canceled on a first
        /// notification gives the full restart text, and canceled on a second notification gives
        /// the short one.
        /// </summary>
        public string Description
        {
            get
            {
                if (!RestartCanceled)
                {
                    return _translator.Translate("NotificationContentRestartNowDescription");
                }

                if (!_isSecondNotification)
                {
                    return _translator.Translate("NotificationContentRestartDescription");
                }
                return _translator.Translate("NotificationContentRestartDescriptionShort");
            }
        }

        public bool RestartCanceled
        {
            get
            {
                return _restartCanceled;
            }
            set
            {
                // There is no equality check, so every assignment raises all three notifications.
                // Subtitle and Description are computed from this flag, and bindings would
                // otherwise keep stale text.
                _restartCanceled = value;
                RaisePropertyChanged(nameof(RestartCanceled));
                RaisePropertyChanged(nameof(Subtitle));
                RaisePropertyChanged(nameof(Description));
            }
        }

        public NotificationType NotificationType => NotificationType.RestartRequired;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public ICommand RestartCommand { get; }

        public ICommand CloseCommand { get; }
        
        public CloseInterceptionResult OnClosing()
        {
            // This method intercepts calls to request for close and performs a new flow of actions
            // when cancellation is requested.
            //
            // It has a guard to prevent the repeated loop to the last invocation of request for close

            if (_allowClosing)
            {
                return CloseInterceptionResult.Continue;
            }

            if (RestartCanceled)
            {
                // In case of second invocation to close (this time with RestartCanceled = true)
                // cancel the restart and then close for good

                CancelRestart().ContinueWith(_ =>
                {
                    _allowClosing = true;
                    RequestClose();
                });

                return CloseInterceptionResult.Cancel;
            }

            // In case of first invocation to close, suppress it and display the changed message

            RestartCanceled = true;
            return CloseInterceptionResult.Cancel;
        }

        private async Task CancelRestart()
        {
            await Model.CancelRestartAsync(Message);
        }

        private async Task Restart()
        {
            await Model.RestartComputerAsync(Message);
            // Set only after the restart call completes; if that call throws, the window stays
            // open and a later close goes through the two-step flow.
            _allowClosing = true;
            RequestClose();
        }
    }
}
