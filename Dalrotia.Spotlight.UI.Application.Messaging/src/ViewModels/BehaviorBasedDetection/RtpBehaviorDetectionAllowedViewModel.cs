/*
 * Backs a warning notification reporting that a behaviour detection was allowed. Its title,
 * subtitle and description are read from the translation manager each time a binding reads them,
 * and the company name is mixed into the title and description. There are two commands. Close only
 * requests closing. Open settings first awaits the model's request to show the real-time
 * protection settings for this message, then closes the notification.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Converters;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection
{
    /// <summary>
    /// This reports that a behaviour detection was allowed. It is wider than the repair
    /// notifications, at 480, and links to the real-time protection settings.
    /// </summary>
    internal class RtpBehaviorDetectionAllowedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly ITranslationManager _translation;
        public RtpBehaviorDetectionAllowedViewModel(
            IWindowPositioner windowPositioner,
            INotificationModel model, 
            ITranslationManager translation) : base(windowPositioner, model, 292, width: 480)
        {
            _translation = translation;
            CloseCommand = new DelegateCommand(RequestClose);
            OpenSettingsCommand = new AsyncCommand(OpenSettings);
        }

        /// <summary>
        /// Nothing is cached: each read calls the translator again and joins the company name to
        /// the translated title with a dash.
        /// </summary>
        public string Title => ProductDefinitions.CompanyName + " - " + _translation.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => _translation.Translate("NotificationSensorDetectionAllowanceResultSubtitle");
        /// <summary>
        /// The translated text is used as a format string with the company name as argument {0}.
        /// </summary>
        public string Desc => string.Format(_translation.Translate("NotificationSensorDetectionAllowanceResultDescWithLink"), ProductDefinitions.CompanyName);
        public new NotificationType NotificationType => NotificationType.Warning;
        /// <summary>
        /// A new icon object is built on every read, from the Warning type returned by the property
        /// above.
        /// </summary>
        public new IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        /// <summary>
        /// This hides the base member with new, so bindings resolved against this type get the
        /// command that simply calls RequestClose.
        /// </summary>
        public new ICommand CloseCommand { get; }
        public ICommand OpenSettingsCommand { get; }

        /// <summary>
        /// The notification closes only after the settings page has been asked to open.
        /// </summary>
        private async Task OpenSettings()
        {
            // If this call throws, RequestClose is never reached and the notification stays open.
            await Model.ShowSettingsRealtimeProtectionAsync(Message);
            RequestClose();
        }
    }
}
