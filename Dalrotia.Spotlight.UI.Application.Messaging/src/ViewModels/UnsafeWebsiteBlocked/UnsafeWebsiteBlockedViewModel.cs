/*
 * Implements the blocked-website notification as a two-step flow. An error-styled initial warning
 * shows the domain and a translated category. Its allow command replaces it with a warning-styled
 * confirmation whose allow-access command asks the notification model to allow the domain, then
 * closes. Both steps share the close command. The confirmation is built anew on each switch, and
 * the view model sets the notification type itself instead of reading it from the content.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.UnsafeWebsiteBlocked
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Prism.Commands;

    /// <summary>
    /// Confirmation-step content; subtitle and description are translated on every read, the
    /// description with the domain filled in via string.Format.
    /// </summary>
    public class Confirmation
    {
        private readonly ITranslator _translator;
        private readonly string _domain;

        public Confirmation(ICommand allowAccessCommand, ICommand cancelCommand, string domain, ITranslator translator)
        {
            AllowAccessCommand = allowAccessCommand;
            CancelCommand = cancelCommand;
            _domain = domain;
            _translator = translator;
        }

        public string Subtitle => _translator.Translate("UnsafeWebsiteNotification_ConfirmationTitle");

        public string ConfirmationText => string.Format(_translator.Translate("UnsafeWebsiteNotification_ConfirmationDesc"), _domain);

        public ICommand CancelCommand { get; }

        public ICommand AllowAccessCommand { get; }
    }

    /// <summary>
    /// Unlike Confirmation, all texts here are resolved once in the constructor and stay fixed
    /// afterwards.
    /// </summary>
    public class InitialWarning
    {
        public InitialWarning(ICommand allowCommand, ICommand closeCommand, string domain, string type, ITranslator translation)
        {
            AllowCommand = allowCommand;
            CloseCommand = closeCommand;
            Domain = domain;
            Subtitle = translation.Translate("UnsafeWebsiteNotification_Title");
            // The category text is looked up under a key built from the type, e.g. type "Malware"
            // gives key "AUC_Category_Malware"; when the translator has no such key, the raw type
            // string is shown instead.
            Type = translation.ContainsKey($"AUC_Category_{type}") ? translation.Translate($"AUC_Category_{type}") : type;
        }

        public string Subtitle { get; }

        public string Domain { get; }

        public string Type { get; }

        public ICommand CloseCommand { get; }

        public ICommand AllowCommand { get; }
    }

    internal class UnsafeWebsiteBlockedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly string _domain;
        private readonly ITranslator _translator;

        private object _currentNotificationContentViewModel;
        private string _subtitle;
        private NotificationType _notificationType;
        private IIconViewModel _icon;

        public UnsafeWebsiteBlockedViewModel(
            IWindowPositioner windowPositioner,
            INotificationModel model,
            string domain,
            string type,
            ITranslator translator)
            : base(windowPositioner, model, 292, 440)
        {
            _domain = domain;
            _translator = translator;

            // The first step uses the error type; ShowConfirmation later switches it to Warning,
            // and the setter's callback rebuilds the icon on a change.
            NotificationType = NotificationType.Error;

            CloseCommand = new DelegateCommand(RequestClose);
            AllowCommand = new DelegateCommand(ShowConfirmation);
            // AllowAccessCommand is built once here and handed to every confirmation created
            // later.
            AllowAccessCommand = new AsyncCommand(AllowAccess);

            var initialWarning = new InitialWarning(AllowCommand, CloseCommand, _domain, type, _translator);

            CurrentNotificationContent = initialWarning;
            Subtitle = initialWarning.Subtitle;
        }

        /// <summary>
        /// Rebuilt on each read from the company name and the translated security-warning title.
        /// </summary>
        public string Title => ProductDefinitions.CompanyName + " - " + _translator.Translate("NotificationTitleSecurityWarning");

        public NotificationType NotificationType
        {
            get => _notificationType;
            set => SetProperty(ref _notificationType, value, () => Icon = new NotificationTypeIcon(value));
        }

        public IIconViewModel Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value, nameof(Icon));
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value, nameof(Subtitle));
        }

        public object CurrentNotificationContent
        {
            get => _currentNotificationContentViewModel;
            private set => SetProperty(ref _currentNotificationContentViewModel, value, nameof(CurrentNotificationContent));
        }

        public ICommand CloseCommand { get; }

        internal ICommand AllowCommand { get; }

        internal ICommand AllowAccessCommand { get; }

        private void ShowConfirmation()
        {
            NotificationType = NotificationType.Warning;

            // A new Confirmation is created on every call, so repeated invocations replace the
            // content with a fresh object.
            var confirmation = new Confirmation(AllowAccessCommand, CloseCommand, _domain, _translator);

            Subtitle = confirmation.Subtitle;
            CurrentNotificationContent = confirmation;
        }

        private async Task AllowAccess()
        {
            // RequestClose runs only after AllowDomainAsync completes without throwing.
            await Model.AllowDomainAsync(Message, _domain);
            RequestClose();
        }
    }
}
