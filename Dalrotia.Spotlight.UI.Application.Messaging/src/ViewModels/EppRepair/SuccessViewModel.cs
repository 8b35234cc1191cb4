/*
 * Shows a successful repair and offers two ways out, each calling the model with the notification
 * message and then requesting close. The close button is rebound here, so it restarts the service
 * rather than only closing. NotificationType, Icon and CloseCommand hide base members with new, so
 * code holding a base-class reference still sees the base versions.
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

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair
{
    internal class SuccessViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly ITranslationManager _translation;

        public SuccessViewModel(IWindowPositioner windowPositioner, INotificationModel model, ITranslationManager translationManager) : base(windowPositioner, model, 292, width: 440)
        {
            _translation = translationManager;
            OpenProductCommand = new AsyncCommand(OpenProduct);
            CloseCommand = new AsyncCommand(RestartService);
        }

        public string Title => _translation.TranslateFormat("EppRepairSuccessNotification_Title", ProductDefinitions.CompanyName);
        public string Subtitle => _translation.Translate("EppRepairSuccessNotification_Subtitle");

        public new NotificationType NotificationType => NotificationType.Success;

        /// <summary>
        /// A new icon object is created on every read.
        /// </summary>
        public new IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public new ICommand CloseCommand { get; }

        public string Desc => _translation.Translate("EppRepairSuccessNotification_Desc");

        public string OpenProductCommandText => _translation.TranslateFormat("EppRepairSuccessNotification_Button", ProductDefinitions.CompanyName);

        public ICommand OpenProductCommand { get; }

        public async Task OpenProduct()
        {
            // RequestClose is reached only after the model call completes without throwing.
            await Model.EppRepairOpenProductAsync(Message);
            RequestClose();
        }

        public async Task RestartService()
        {
            // Same pattern as OpenProduct: the window closes only once the restart call has
            // finished.
            await Model.EppRepairRestartServiceAsync(Message);
            RequestClose();
        }
    }
}
