namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.MaliciousDownloadBlocked
{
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

    /// <summary>
    ///     Malicious download access allowed view model.
    /// </summary>
    internal class MaliciousDownloadAllowedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware
    {
        /// <summary>
        /// Kept for Desc, which translates on each read.
        /// </summary>
        private readonly ITranslationManager _translation;
        private readonly string _url;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MaliciousDownloadAllowedViewModel" /> class.
        /// </summary>
        /// <param name="url">
        ///     Url.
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
        public MaliciousDownloadAllowedViewModel(
            string url,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translation)
            : base(windowPositioner, model, height: 292, width: 440)
        {
            _url = url;
            _translation = translation;
            // Title and Subtitle are translated once here, so they keep the language current at
            // construction.
            Title = $"{ProductDefinitions.CompanyName} - {translation.Translate("NotificationTitleSecurityWarning")}";
            Subtitle = _translation.Translate("MaliciousDownloadNotification_ResultTitle");
            // Both commands are created once so bindings always see the same instances.
            CloseCommand = new DelegateCommand(RequestClose);
            // AsyncCommand is used because opening settings awaits the notification model.
            OpenSettingsCommand = new AsyncCommand(OpenSettings);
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
        ///     Gets the subtitle.
        /// </summary>
        public string Subtitle { get; }

        /// <summary>
        ///     Gets the notification type.
        /// </summary>
        public NotificationType NotificationType => NotificationType.Information;

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        /// <summary>
        ///     Gets the description.
        /// </summary>
        public string Desc => string.Format(_translation.Translate("MaliciousDownloadNotification_ResultDesc"), _url);

        /// <summary>
        ///     Gets the open settings command.
        /// </summary>
        public ICommand OpenSettingsCommand { get; }

        /// <summary>
        /// Passes Message so the model knows which notification opened the settings; the pop-up
        /// stays open afterwards.
        /// </summary>
        private async Task OpenSettings()
        {
            await Model.ShowSettingsWebProtectionAsync(Message);
        }
    }
}
