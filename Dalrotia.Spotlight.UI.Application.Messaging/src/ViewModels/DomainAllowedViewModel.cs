/*
 * Shows an all-clear notification saying a domain was allowed, with the domain formatted into the
 * translated message. It offers a close command and a settings command that asks the model to open
 * web protection settings for the current message. The window is 322 high and keeps the default
 * width of 440.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class DomainAllowedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly ITranslationManager _translationManager;

        public DomainAllowedViewModel(string domain, IWindowPositioner windowPositioner, INotificationModel model, ITranslationManager translationManager) :
            base(windowPositioner, model, 322)
        {
            _translationManager = translationManager;
            Domain = domain;
            CloseCommand = new DelegateCommand(RequestClose);
            OpenSettingsCommand = new AsyncCommand(OpenSettings);
        }

        public ICommand CloseCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        public string Title => ProductDefinitions.CompanyName + " - " + _translationManager.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => _translationManager.Translate("UnsafeWebsiteNotification_ResultTitle");
        public NotificationType NotificationType => NotificationType.AllClear;
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        /// <summary>
        /// Domain is the only format argument given to the translated text.
        /// </summary>
        public string MessageText => string.Format(_translationManager.Translate("UnsafeWebsiteNotification_ResultDesc"), Domain);
        public string Domain { get; }

        /// <summary>
        /// Unlike the blocked-domain view, this does not request close after opening settings, so
        /// the notification stays open.
        /// </summary>
        private async Task OpenSettings()
        {
            await Model.ShowSettingsWebProtectionAsync(Message);
        }
    }
}
