namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.MaliciousDownloadBlocked
{
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Dalrotia.Spotlight.UI.Resources;

    /// <summary>
    ///     Represents initial warning view.
    /// </summary>
    public class InitialWarning
    {
        /// <summary>
        /// Only Subtitle is translated; Url and Type are shown as passed.
        /// </summary>
        private readonly ITranslationManager _translation;

        /// <summary>
        ///     Initializes a new instance of the <see cref="InitialWarning" /> class.
        /// </summary>
        /// <param name="allowCommand">
        ///     Allow command.
        /// </param>
        /// <param name="closeCommand">
        ///     Close command.
        /// </param>
        /// <param name="url">
        ///     Url.
        /// </param>
        /// <param name="type">
        ///     Type.
        /// </param>
        /// <param name="translation">
        ///     Translation.
        /// </param>
        public InitialWarning(
            ICommand allowCommand,
            ICommand closeCommand,
            string url,
            string type,
            ITranslationManager translation)
        {
            // The allow command does not allow the download yet; the owner uses it to switch to
            // the confirmation step.
            AllowCommand = allowCommand;
            CloseCommand = closeCommand;
            // Receives the domain from the blocked view model, not a full URL.
            Url = url;
            Type = type;
            _translation = translation;
        }

        /// <summary>
        ///     Gets the allow command.
        /// </summary>
        public ICommand AllowCommand { get; }

        /// <summary>
        ///     Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        ///     Gets the subtitle.
        /// </summary>
        public string Subtitle => _translation.Translate("MaliciousDownloadNotification_Title");

        /// <summary>
        ///     Gets the notification type.
        /// </summary>
        public NotificationType NotificationType => NotificationType.SecurityWarning;

        /// <summary>
        ///     Gets the url.
        /// </summary>
        public string Url { get; }

        /// <summary>
        ///     Gets the type.
        /// </summary>
        public string Type { get; }
    }
}
