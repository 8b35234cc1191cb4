namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.MaliciousDownloadBlocked
{
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Dalrotia.Spotlight.UI.Resources;

    /// <summary>
    ///     Malicious download confirmation view model.
    /// </summary>
    public class Confirmation
    {
        /// <summary>
        /// Text is translated on every read of Subtitle and Desc, not cached, so a language change
        /// shows up on the next binding refresh.
        /// </summary>
        private readonly ITranslationManager _translation;
        /// <summary>
        /// Inserted as placeholder {0} of the description; a null domain formats as an empty
        /// string.
        /// </summary>
        private readonly string _domain;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Confirmation" /> class.
        /// </summary>
        /// <param name="domain">
        ///     Domain.
        /// </param>
        /// <param name="allowAccessCommand">
        ///     Allow access command.
        /// </param>
        /// <param name="cancelCommand">
        ///     Cancel command.
        /// </param>
        /// <param name="translation">
        ///     Translation manager.
        /// </param>
        public Confirmation(string domain, ICommand allowAccessCommand, ICommand cancelCommand, ITranslationManager translation)
        {
            _domain = domain;
            // Both commands come from the owning view model, which decides what allowing and
            // cancelling do; this class only exposes them.
            AllowAccessCommand = allowAccessCommand;
            CancelCommand = cancelCommand;
            _translation = translation;
        }

        /// <summary>
        ///     Gets the subtitle.
        /// </summary>
        public string Subtitle => _translation.Translate("MaliciousDownloadNotification_ConfirmationTitle");

        /// <summary>
        ///     Gets the description.
        /// </summary>
        public string Desc => string.Format(_translation.Translate("MaliciousDownloadNotification_ConfirmationDesc"), _domain);

        /// <summary>
        /// Gets notification type.
        /// </summary>
        public NotificationType NotificationType => NotificationType.ConfirmationDialog;

        /// <summary>
        ///     Gets the allow access command.
        /// </summary>
        public ICommand AllowAccessCommand { get; }

        /// <summary>
        ///     Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand { get; }
    }
}
