/*
 * Drives a small firewall notification saying that an app was allowed or blocked. It reads
 * localization IDs and the app name from an IAppRuleActionChangedModel and translates them for
 * display. The notification closes in one of three ways: through the close command, through the
 * rules link once the firewall rules view has been shown, or through a one-shot timer. The view
 * starts that timer with StartHideTimerCommand, and the timer's Elapsed event is observed on the
 * given scheduler before the notification closes.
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

    internal class AppRuleActionChangedViewModel : FirewallNotificationViewModelBase, IBuiltinContentViewModel
    {
        private readonly IAppRuleActionChangedModel _model;

        public AppRuleActionChangedViewModel(
            IAppRuleActionChangedModel model,
            IWindowPositioner windowPositioner,
            INotificationModel notificationModel,
            IOneShotTimer timer,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            IScheduler scheduler)
            : base(windowPositioner, notificationModel, telemetry, translator, 200, 440)
        {
            _model = model;
            CloseCommand = new DelegateCommand(RequestClose);
            ShowRulesCommand = new AsyncCommand(GoToRules);
            // Nothing here starts the timer, so the 7-second auto-close only begins once the view
            // executes this command.
            StartHideTimerCommand = new DelegateCommand(() => timer.Start(TimeSpan.FromSeconds(7)));

            // The timer and its Elapsed subscription are both handed to RegisterDisposable, and
            // ObserveOn makes RequestClose run on the supplied scheduler.
            RegisterDisposable(
                timer,
                Observable.FromEventPattern(timer, nameof(IOneShotTimer.Elapsed))
                          .ObserveOn(scheduler)
                          .Subscribe(_ => RequestClose()));
        }

        public string Subtitle => Translation.Translate(_model.SubTitleLocId);

        /// <summary>
        /// The translated description is a format string, and its placeholder receives the app
        /// name.
        /// </summary>
        public string Description => Translation.TranslateFormat(_model.DescriptionLocId, _model.Name);

        public string ManageRulesTitle => Translation.Translate(_model.ManageRulesLocId);

        public NotificationType NotificationType => NotificationType.Information;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public ICommand CloseCommand { get; }

        public ICommand ShowRulesCommand { get; }

        public ICommand StartHideTimerCommand { get; }

        /// <summary>
        /// The notification closes only after ShowFirewallRulesAsync completes; if that call
        /// throws, RequestClose is skipped.
        /// </summary>
        public async Task GoToRules()
        {
            await Model.ShowFirewallRulesAsync(Message);
            RequestClose();
        }
    }
}
