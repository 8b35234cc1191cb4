namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.MaliciousDownloadBlocked
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Dalrotia.Spotlight.UI.Resources;
    using Prism.Commands;

    /// <summary>
    ///     Malicious download blocked view model.
    /// </summary>
    internal class MaliciousDownloadBlockedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware
    {
        /// <summary>
        /// Built up front and swapped in by ShowConfirmation, so the same instance is reused if the
        /// user goes back and forth.
        /// </summary>
        private readonly Confirmation _confirmation;
        private readonly string _domain;
        private string _subtitle;
        private NotificationType _notificationType;
        private object _currentNotificationContentViewModel;
        private IIconViewModel _icon;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MaliciousDownloadBlockedViewModel" /> class.
        /// </summary>
        /// <param name="domain">
        ///     Domain.
        /// </param>
        /// <param name="type">
        ///     Type of the threat.
        /// </param>
        /// <param name="windowPositioner">
        ///     Window positioner.
        /// </param>
        /// <param name="model">
        ///     Notification model.
        /// </param>
        /// <param name="translation">
        ///     Translation manager.
        /// </param>
        public MaliciousDownloadBlockedViewModel(
            string domain,
            string type,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translation)
            : base(windowPositioner, model, height: 307, width: 440)
        {
            _domain = domain;
            CloseCommand = new DelegateCommand(RequestClose);
            Title = $"{ProductDefinitions.CompanyName} - {translation.Translate("NotificationTitleSecurityWarning")}";
            // The warning's allow button only moves to the confirmation step; access is granted
            // only from the confirmation's allow command.
            var initialWarning = new InitialWarning(new DelegateCommand(ShowConfirmation), CloseCommand, _domain, type, translation);
            // Cancel on the confirmation reuses CloseCommand, closing the whole pop-up rather than
            // returning to the warning.
            _confirmation = new Confirmation(
                _domain,
                new AsyncCommand(AllowAccess),
                CloseCommand,
                translation);
            // Starts on the warning step; Subtitle and NotificationType are copied so the header
            // matches the shown content.
            CurrentNotificationContent = initialWarning;
            Subtitle = initialWarning.Subtitle;
            NotificationType = initialWarning.NotificationType;
        }

        /// <summary>
        ///     Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        ///     Gets the title.
        /// </summary>
        public string Title { get; }

        /// <summary>
        ///     Gets or sets the subtitle.
        /// </summary>
        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        /// <summary>
        ///     Gets or sets notification type.
        /// </summary>
        public NotificationType NotificationType
        {
            get => _notificationType;
            set => SetProperty(
                ref _notificationType,
                value,
                () =>
                {
                    // Icon is rebuilt only when the type actually changes, keeping it in step with
                    // the header colour.
                    Icon = new NotificationTypeIcon(value);
                });
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        public IIconViewModel Icon
        {
            get => _icon;
            private set => SetProperty(ref _icon, value);
        }

        /// <summary>
        ///     Gets the current notification content.
        /// </summary>
        public object CurrentNotificationContent
        {
            get => _currentNotificationContentViewModel;
            private set => SetProperty(ref _currentNotificationContentViewModel, value);
        }

        /// <summary>
        /// Header properties must be updated together with the content, or the subtitle and icon
        /// would still show the warning.
        /// </summary>
        private void ShowConfirmation()
        {
            CurrentNotificationContent = _confirmation;
            Subtitle = _confirmation.Subtitle;
            NotificationType = _confirmation.NotificationType;
        }

        /// <summary>
        /// The pop-up closes only after the model call finishes; if it throws, RequestClose is not
        /// reached and the pop-up stays open.
        /// </summary>
        private async Task AllowAccess()
        {
            await Model.AllowMaliciousDownloadAsync(Message, _domain);
            RequestClose();
        }
    }
}
