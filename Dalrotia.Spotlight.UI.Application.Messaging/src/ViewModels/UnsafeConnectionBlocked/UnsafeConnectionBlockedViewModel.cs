/*
 * Implements a two-step security notification for a blocked connection. It first shows an
 * error-styled warning naming the domain. If the user chooses to allow it, the view model swaps in
 * a warning-styled confirmation whose allow command asks the notification model to unblock the
 * domain and certificate thumbprint, then closes. Both content objects share one close command.
 * The view model copies the active step's subtitle and notification type into its own properties
 * so the header and icon follow the current step.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.UnsafeConnectionBlocked
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Application.Messaging.Interfaces;
    using Application.Messaging.Models;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Dalrotia.Spotlight.UI.Resources;
    using JetBrains.Annotations;
    using Prism.Commands;

    /// <summary>
    /// Content for the confirmation step; its texts are looked up through the translation manager
    /// on every read, with the domain inserted into the description via string.Format.
    /// </summary>
    public class Confirmation
    {
        private readonly ITranslationManager _translationManager;
        private readonly string _domain;

        public Confirmation(ICommand allowAccessCommand, ICommand cancelCommand, string domain, ITranslationManager translation)
        {
            CancelCommand = cancelCommand;
            AllowAccessCommand = allowAccessCommand;
            _translationManager = translation;
            _domain = domain;
        }

        public string Subtitle => _translationManager.Translate("UnsafeConnectionNotification_ConfirmationTitle");

        public string ConfirmationText => string.Format(_translationManager.Translate("UnsafeWebsiteNotification_ConfirmationDesc"), _domain);

        public ICommand CancelCommand { get; }

        public ICommand AllowAccessCommand { get; }

        public NotificationType NotificationType => NotificationType.Warning;
    }

    /// <summary>
    /// Content for the first step; Url holds whatever string is passed in, which the view model
    /// supplies as the blocked domain, and it fills the placeholder of the translated description.
    /// </summary>
    public class InitialWarning
    {
        private readonly ITranslationManager _translation;

        public InitialWarning(ICommand allowCommand, ICommand closeCommand, [NotNull] string url, ITranslationManager translation)
        {
            Url = url;
            AllowCommand = allowCommand;
            CloseCommand = closeCommand;
            _translation = translation;
        }

        [NotNull]
        public string Url { get; }

        public string Type => _translation.Translate("UnsafeConnectionNotification_InvalidCertificateType");

        public string Subtitle => _translation.Translate("UnsafeConnectionNotification_Title");

        public string Description => string.Format(_translation.Translate("UnsafeConnectionNotification_Desc"), Url);

        public ICommand AllowCommand { get; }

        public ICommand CloseCommand { get; }

        public NotificationType NotificationType => NotificationType.Error;
    }

    internal class UnsafeConnectionBlockedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly Confirmation _confirmation;
        private readonly string _domain;
        private readonly string _thumbprint;
        private string _subtitle;
        private NotificationType _notificationType;
        private object _currentNotificationContentViewModel;
        private IIconViewModel _icon;

        public UnsafeConnectionBlockedViewModel(
            [NotNull] string domain,
            [NotNull] string thumbprint,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translation)
            : base(windowPositioner, model, 307, 440)
        {
            _domain = domain;
            _thumbprint = thumbprint;

            CloseCommand = new DelegateCommand(RequestClose);

            Title = ProductDefinitions.CompanyName + " - " + translation.Translate("NotificationTitleSecurityWarning");

            // The warning's allow command only moves to the confirmation step; nothing is
            // unblocked until the confirmation's asynchronous command runs.
            var initialWarning = new InitialWarning(new DelegateCommand(ShowConfirmation), CloseCommand, _domain, translation);

            // The confirmation object is created once here and reused each time ShowConfirmation
            // runs.
            _confirmation = new Confirmation(new AsyncCommand(AllowAccess), CloseCommand, _domain, translation);

            // Subtitle and NotificationType are separate properties of this view model, not read
            // from the content object, so the first step's values are copied in explicitly here
            // and again in ShowConfirmation.
            CurrentNotificationContent = initialWarning;
            Subtitle = initialWarning.Subtitle;
            NotificationType = initialWarning.NotificationType;
        }

        public string Title { get; }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value, nameof(Subtitle));
        }

        public NotificationType NotificationType
        {
            get => _notificationType;
            // When the type changes, the callback builds a new icon for that type, so the icon
            // follows the step being shown.
            set => SetProperty(ref _notificationType, value, () => Icon = new NotificationTypeIcon(value));
        }

        public IIconViewModel Icon
        {
            get => _icon;
            private set => SetProperty(ref _icon, value, nameof(Icon));
        }

        public ICommand CloseCommand { get; }

        private void ShowConfirmation()
        {
            Subtitle = _confirmation.Subtitle;
            CurrentNotificationContent = _confirmation;
            NotificationType = _confirmation.NotificationType;
        }

        public object CurrentNotificationContent
        {
            get => _currentNotificationContentViewModel;
            private set => SetProperty(ref _currentNotificationContentViewModel, value, nameof(CurrentNotificationContent));
        }

        private async Task AllowAccess()
        {
            // The close happens only after the unblock call completes; if it throws, RequestClose
            // is not reached and the notification stays open.
            await Model.UnblockUnsafeConnectionAsync(Message, _domain, _thumbprint);
            RequestClose();
        }
    }
}
