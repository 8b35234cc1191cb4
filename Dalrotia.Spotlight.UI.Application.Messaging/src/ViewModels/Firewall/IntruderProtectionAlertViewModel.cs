/*
 * Shows a security-warning pop-up for an address blocked by an IP rule, and offers two actions:
 * view the rule's details or add a rule for that address. The one-shot timer is registered with
 * the base for disposal, together with a subscription that closes the pop-up when the timer
 * elapses. Each action first awaits a notification-model call that receives the message, the rule
 * id and the address, and only then requests the close.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Timer;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Prism.Commands;

    internal class IntruderProtectionAlertViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        /// <summary>
        /// Source of both the displayed address and the id that each model action receives.
        /// </summary>
        private readonly IpRuleInfo _rule;
        /// <summary>
        /// Kept as a field because OnShowView starts it, not the constructor.
        /// </summary>
        private readonly IOneShotTimer _timer;

        public IntruderProtectionAlertViewModel(
            IpRuleInfo rule,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            IOneShotTimer timer,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            IScheduler scheduler)
            : base(windowPositioner, model, telemetry, translator, 335, 520)
        {
            _rule = rule;
            _timer = timer;
            CloseCommand = new DelegateCommand(RequestClose);
            SeeDetailsCommand = new AsyncCommand(ShowRuleDetails);
            AddRuleCommand = new AsyncCommand(ShowAddRuleDialog);
            // The pop-up closes itself when the timer elapses; the elapsed handler runs on the
            // given scheduler.
            RegisterDisposable(
                _timer,
                Observable.FromEventPattern(_timer, nameof(timer.Elapsed))
                          .ObserveOn(scheduler)
                          .Subscribe(_ => RequestClose()));
        }

        /// <summary>
        /// Puts the company name in front of the translated warning title, with one space between
        /// them.
        /// </summary>
        public string Title => $"{ProductDefinitions.CompanyName} {Translation.Translate("FirewallNotificationWarningTitle")}";

        public string Subtitle => Translation.Translate("FirewallNotificationIpBlockedTitle");

        public string IpAddress => _rule.IpAddress;

        /// <summary>
        /// The icon follows this value, since Icon builds a new NotificationTypeIcon from
        /// NotificationType on each read.
        /// </summary>
        public NotificationType NotificationType => NotificationType.SecurityWarning;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public ICommand CloseCommand { get; }

        public ICommand SeeDetailsCommand { get; }

        public ICommand AddRuleCommand { get; }

        public override void OnShowView(object previousViewModel)
        {
            // The 5-minute countdown starts only when the view is shown, not at construction, so
            // queued alerts keep their full time.
            _timer.Start(TimeSpan.FromMinutes(5));
        }

        private async Task ShowRuleDetails()
        {
            // Both actions pass the rule id and address, then close this alert.
            await Model.ShowFirewallIpRuleDetailsAsync(Message, _rule.Id, _rule.IpAddress);
            RequestClose();
        }

        /// <summary>
        /// If the model call throws, RequestClose is not reached and the alert stays open.
        /// </summary>
        private async Task ShowAddRuleDialog()
        {
            await Model.ShowFirewallAddIpRuleDialogAsync(Message, _rule.Id, _rule.IpAddress);
            RequestClose();
        }
    }
}
