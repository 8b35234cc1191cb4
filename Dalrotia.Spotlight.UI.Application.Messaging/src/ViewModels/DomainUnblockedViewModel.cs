/*
 * Shows an all-clear confirmation that a domain was unblocked. It exposes the translated title,
 * subtitle and URL label together with the domain for binding. Its only action is closing. It uses
 * the base default size of 292 high and 440 wide, since no size is passed.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class DomainUnblockedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly ITranslationManager _translationManager;

        public DomainUnblockedViewModel(string domain, IWindowPositioner windowPositioner,
                                        INotificationModel model, ITranslationManager translationManager) : 
            base(windowPositioner, model)
        {
            Domain = domain;
            _translationManager = translationManager;
            CloseCommand = new DelegateCommand(RequestClose);
        }

        public NotificationType NotificationType => NotificationType.AllClear;
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        public ICommand CloseCommand { get; }
        public string Title => ProductDefinitions.CompanyName + " - " + _translationManager.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => _translationManager.Translate("BlockedDomainNotification_DomainUnblockedResultTitle");
        /// <summary>
        /// Appends a colon to the translated label text.
        /// </summary>
        public string UrlLabel => _translationManager.Translate("BlockedDomainNotification_URL") + ":";
        public string Domain { get; }
    }
}
