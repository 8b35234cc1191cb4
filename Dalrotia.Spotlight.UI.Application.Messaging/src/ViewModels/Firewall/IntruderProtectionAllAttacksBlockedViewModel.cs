/*
 * Shows an information pop-up whose subtitle puts the connection name into a translated
 * network-block message. The view runs StartHideTimerCommand to start a seven-second one-shot
 * timer. When that timer elapses, its event is observed on the given scheduler and closes the
 * pop-up. The timer and the subscription are both registered with the base for disposal.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Timer;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Enumerations;
    using Prism.Commands;

    internal class IntruderProtectionAllAttacksBlockedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        private readonly string _connectionName;

        public IntruderProtectionAllAttacksBlockedViewModel(
            string connectionName,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            IOneShotTimer timer,
            IScheduler scheduler,
            ITranslator translator)
            : base(windowPositioner, model, null, translator, height: 167)
        {
            _connectionName = connectionName;
            CloseCommand = new DelegateCommand(RequestClose);
            // Auto-hide after 7 seconds starts only when the view runs this command.
            StartHideTimerCommand = new DelegateCommand(() => timer.Start(TimeSpan.FromSeconds(7)));

            // Until this subscription is disposed, every Elapsed raise requests a close, including
            // one after the timer is restarted.
            RegisterDisposable(
                timer,
                Observable.FromEventPattern(timer, nameof(IOneShotTimer.Elapsed))
                          .ObserveOn(scheduler)
                          .Subscribe(_ => RequestClose()));
        }

        public string Title => $"{ProductDefinitions.CompanyName} {Translation.Translate("FirewallNotificationTitle")}";

        /// <summary>
        /// The connection name is formatted into the translated text each time this property is
        /// read.
        /// </summary>
        public string Subtitle => Translation.TranslateFormat("FirewallNotificationPotentiallyUnsafeNetworkBlockConfirmation", _connectionName);

        public NotificationType NotificationType => NotificationType.Information;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        /// <summary>
        /// Larger subtitle text than the base, since the subtitle carries the whole message here.
        /// </summary>
        public override double SubtitleTextSize => 16;

        public ICommand CloseCommand { get; }

        public ICommand StartHideTimerCommand { get; }
    }
}
