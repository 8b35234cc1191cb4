/*
 * Drives the critical notification shown when a domain is blocked. It offers a close command, a
 * settings command and a two-step unblock command. The constructor picks which action starts
 * visible: unblock when allowUnblock is true, settings otherwise. The first unblock press only
 * switches to a confirmation state, which hides both actions and swaps the subtitle. The second
 * press asks the model to unblock Url and then requests close. Opening settings also requests
 * close once the model call has finished.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class BlockedDomainViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly ITranslator _translator;

        private bool _showConfirmation;
        private bool _showSettings;
        private bool _showUnblock;

        /// <summary>
        /// Passes 307 as the height and keeps the base default width of 440; the base sizes and
        /// positions the window from these.
        /// </summary>
        public BlockedDomainViewModel(string url, bool allowUnblock, IWindowPositioner windowPositioner, INotificationModel model, ITranslator translator) :
            base(windowPositioner, model, 307)
        {
            Url = url;
            _translator = translator;
            // Exactly one of the two actions is visible at the start, since the settings flag is
            // always the negation of the unblock flag.
            _showUnblock = allowUnblock;
            _showSettings = !allowUnblock;
            CloseCommand = new DelegateCommand(RequestClose);
            OpenSettingsCommand = new AsyncCommand(OpenSettings);
            UnblockCommand = new AsyncCommand(UnblockDomain);
        }

        public NotificationType NotificationType => NotificationType.Critical;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public ICommand CloseCommand { get; }

        public ICommand OpenSettingsCommand { get; }

        public ICommand UnblockCommand { get; }

        public bool ShowConfirmation
        {
            get => _showConfirmation;
            set
            {
                // Any assignment, true or false, hides both actions. RaiseAllPropertiesChanged
                // then refreshes Subtitle and the other computed texts that read
                // _showConfirmation.
                _showConfirmation = value;
                ShowSettings = false;
                ShowUnblock = false;
                RaiseAllPropertiesChanged();
            }
        }

        public bool ShowSettings
        {
            get => _showSettings;
            set => SetProperty(ref _showSettings, value);
        }

        public bool ShowUnblock
        {
            get => _showUnblock;
            set => SetProperty(ref _showUnblock, value);
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translator.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => !_showConfirmation ? _translator.Translate("BlockedDomainNotification_Title") : _translator.Translate("BlockedDomainNotification_ConfirmationTitle");
        public string UrlLabel => _translator.Translate("BlockedDomainNotification_URL") + ":";
        public string Url { get; }

        /// <summary>
        /// The translated text is used as a format string with Url as its only argument.
        /// </summary>
        public string MessageText => string.Format(_translator.Translate("BlockedDomainNotification_Desc"), Url);

        public string ConfirmationText => string.Format(_translator.Translate("BlockedDomainNotification_ConfirmationDesc"), Url);

        private async Task OpenSettings()
        {
            await Model.ShowSettingsWebProtectionAsync(Message);
            RequestClose();
        }

        private async Task UnblockDomain()
        {
            // The first press only asks for confirmation; the model is called on the second press,
            // while the confirmation state is still set.
            if (!ShowConfirmation)
            {
                ShowConfirmation = true;
            }
            else
            {
                await Model.UnblockDomainAsync(Message, Url);
                RequestClose();
            }
        }
    }
}
