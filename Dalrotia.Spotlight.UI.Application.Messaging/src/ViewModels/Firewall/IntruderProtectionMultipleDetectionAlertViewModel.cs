/*
 * Shows a security-warning pop-up for a network, identified by its connection name and id, and
 * asks the user to either stay connected or trust the network. The two choice commands only set a
 * private field. OkCommand reads that field, awaits the matching notification-model call with the
 * message, connection name and network id, and then closes. CloseCommand closes without applying
 * any choice, and no timer is involved, so the pop-up stays until the user acts.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Prism.Commands;

    internal class IntruderProtectionMultipleDetectionAlertViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        /// <summary>
        /// Both fields are passed unchanged to whichever model call OK triggers.
        /// </summary>
        private readonly string _connectionName;
        private readonly Guid _networkId;
        /// <summary>
        /// Defaults to StayConnected, the enum's first value, so OK with no choice made keeps the
        /// connection.
        /// </summary>
        private UserChoice _userAction;

        public IntruderProtectionMultipleDetectionAlertViewModel(
            string connectionName,
            Guid networkId,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITelemetryServiceClient telemetry,
            ITranslator translator)
            : base(windowPositioner, model, telemetry, translator, 362, 440)
        {
            _networkId = networkId;
            _connectionName = connectionName;
            // The radio commands only record the choice; nothing is applied until OK.
            StayConnectedCommand = new DelegateCommand(() => _userAction = UserChoice.StayConnected);
            // The last command run wins; for example, TrustNetwork then StayConnected means OK
            // applies StayConnected.
            TrustNetworkCommand = new DelegateCommand(() => _userAction = UserChoice.TrustThisNetwork);
            CloseCommand = new DelegateCommand(RequestClose);
            // If the awaited model call throws, the RequestClose below is not reached and the
            // pop-up stays open.
            OkCommand = new AsyncCommand(
                async () =>
                    {
                        // The default branch logs values outside the enum and applies nothing.
                        switch (_userAction)
                        {
                            case UserChoice.StayConnected:
                                await StayConnected();
                                break;
                            case UserChoice.TrustThisNetwork:
                                await TrustThisNetwork();
                                break;
                            default:
                                Logger.Error("Not supported user action {UserAction}", _userAction);
                                break;
                        }

                        // Closes after either action, and also when the choice is not supported.
                        RequestClose();
                    });
        }

        /// <summary>
        /// Joins the company name and the translated warning title with a single space.
        /// </summary>
        public string Title => $"{ProductDefinitions.CompanyName} {Translation.Translate("FirewallNotificationWarningTitle")}";

        public string Subtitle => Translation.Translate("FirewallNotificaitonPotentiallyUnsafeNetworkTitle");

        /// <summary>
        /// This value also sets the icon, since Icon builds a new instance from NotificationType on
        /// every read.
        /// </summary>
        public NotificationType NotificationType => NotificationType.SecurityWarning;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public ICommand CloseCommand { get; }

        public ICommand OkCommand { get; }

        public ICommand StayConnectedCommand { get; }

        public ICommand TrustNetworkCommand { get; }

        /// <summary>
        /// Both helpers only forward to the model; their caller, OkCommand, closes the pop-up
        /// afterwards.
        /// </summary>
        private async Task StayConnected()
        {
            await Model.StayConnectedAsync(Message, _connectionName, _networkId);
        }

        private async Task TrustThisNetwork()
        {
            await Model.TrustNetworkAsync(Message, _connectionName, _networkId);
        }

        private enum UserChoice
        {
            StayConnected,
            TrustThisNetwork
        }
    }
}
