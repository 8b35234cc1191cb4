using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Reboot;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Moq;
using Xunit;
using ProtectionStatus = Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers.ProtectionStatus;

namespace Spotlight.Tests.DashboardUi
{
    // The dashboard plug-in: the status bar the dashboards show for the product's health, the
    // quick actions they list, and the NCP banner message it places on the dashboard.
    public class DashboardUiTests
    {
        private readonly Mock<ITranslationManager> _translation = new Mock<ITranslationManager>();
        private readonly Mock<IProtectionStatusServiceClient> _protection = new Mock<IProtectionStatusServiceClient>();
        private readonly Mock<IAntivirusUpdaterServiceClient> _updater = new Mock<IAntivirusUpdaterServiceClient>();
        private readonly Mock<IUserRegistrationFlow> _registration = new Mock<IUserRegistrationFlow>();
        private readonly Mock<IMessageBox> _messageBox = new Mock<IMessageBox>();
        private readonly Mock<ITaskRunner> _taskRunner = new Mock<ITaskRunner>();

        public DashboardUiTests()
        {
            _translation.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            _taskRunner.Setup(t => t.RunOnThreadPoolThread(It.IsAny<Func<DefaultResponse>>()))
                       .Returns((Func<DefaultResponse> f) => Task.FromResult(f()));
        }

        private StatusBarViewModel StatusBar(IObservable<CombinedStatus> feed)
        {
            var telemetry = new Mock<ITelemetryServiceClient>().Object;
            var chain = new HandlersChain(
                new UnknownStatus(),
                new LicenseActivationFailedStatus(_translation.Object, _registration.Object, telemetry),
                new RestartRequiredStatus(new Lazy<IRebootServiceClient>(() => new Mock<IRebootServiceClient>().Object), _translation.Object, telemetry, _messageBox.Object),
                new UpdateFailedInternetConnectionErrorStatus(_translation.Object, _updater.Object, _taskRunner.Object, telemetry),
                new UpdateFailedGenericErrorStatus(_translation.Object, _updater.Object, _taskRunner.Object, telemetry),
                new ProtectionStatus(_translation.Object, _protection.Object, _taskRunner.Object));
            var health = new Mock<IHealthMonitor>();
            health.Setup(h => h.Feed).Returns(feed);
            return new StatusBarViewModel(health.Object, chain);
        }

        private static CombinedStatus Health(AntivirusOverallStatus? protection, UpdateResult? update = null, bool licenseFailed = false) =>
            new CombinedStatus(
                protection.HasValue ? Maybe.Some(protection.Value) : Maybe<AntivirusOverallStatus>.None,
                update.HasValue ? Maybe.Some(new AntivirusUpdateStatus { LastUpdateResult = update.Value }) : Maybe<AntivirusUpdateStatus>.None,
                licenseFailed);

        [Fact]
        public void StatusBar_ShowsTheFirstHandlerThatClaimsTheHealth_WithItsFix()
        {
            var feed = new Subject<CombinedStatus>();
            var bar = StatusBar(feed);

            feed.OnNext(Health(null, UpdateResult.Failed, licenseFailed: true));
            Assert.Equal(StatusBarStyle.Unknown, bar.Style);
            Assert.Null(bar.ButtonCommand);

            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure, UpdateResult.RebootRequired, licenseFailed: true));
            Assert.Equal(("DashboardStateLicenseErrorTitle", StatusBarStyle.AlertError), (bar.Title, bar.Style));
            bar.ButtonCommand.Execute(null);
            _registration.Verify(r => r.LoginUserAsync());

            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure, UpdateResult.RebootRequired));
            Assert.Equal("DashboardStateRestartRequiredTitle", bar.Title);
            feed.OnNext(Health(AntivirusOverallStatus.Misconfigured, UpdateResult.Success));
            Assert.Equal("DashboardStateRestartRequiredTitle", bar.Title);
            bar.ButtonCommand.Execute(null);
            _messageBox.Verify(m => m.Show(MessageBoxDialog.RestartNeeded, It.IsAny<Action<Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs>>()));

            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure, UpdateResult.InternetConnection));
            Assert.Equal("DashboardStateUpdateConnectionErrorSubTitle", bar.SubTitle);
            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure, UpdateResult.Failed));
            Assert.Equal("DashboardStateUpdateGenericErrorSubTitle", bar.SubTitle);
            bar.ButtonCommand.Execute(null);
            _updater.Verify(u => u.FixUpdateErrors());
        }

        [Fact]
        public void StatusBar_OtherwiseShowsTheProtectionStatus_AndHandsItsIssuesToTheService()
        {
            var feed = new Subject<CombinedStatus>();
            var bar = StatusBar(feed);
            var changed = new List<string>();
            bar.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure));
            Assert.Equal(("DashboardStateComputerSecure", StatusBarStyle.Okay), (bar.Title, bar.Style));
            Assert.Null(bar.ButtonCommand);
            Assert.Null(bar.LinkButtonCommand);
            Assert.Contains(string.Empty, changed);

            feed.OnNext(Health(AntivirusOverallStatus.GuardDisabled, UpdateResult.Success));
            Assert.Equal(("DashboardStateGuardDisabled", StatusBarStyle.Error, "DashboardStateFixIssue"), (bar.Title, bar.Style, bar.ButtonText));
            bar.ButtonCommand.Execute(null);
            _protection.Verify(p => p.FixIssues(It.Is<FixIssuesArgs>(a => a.AntivirusOverallStatus == AntivirusOverallStatus.GuardDisabled)));

            bar.Dispose();
            feed.OnNext(Health(AntivirusOverallStatus.ComputerSecure));
            Assert.Equal("DashboardStateGuardDisabled", bar.Title);
        }

        private static IQuickAction Action(string id, ISubject<ILabel> title, IObservable<bool> hasError)
        {
            var action = new Mock<IQuickAction>();
            action.Setup(a => a.Id).Returns(id);
            action.Setup(a => a.IconId).Returns("img" + id);
            action.Setup(a => a.TitleFeed).Returns(title);
            action.Setup(a => a.DescriptionFeed).Returns(new BehaviorSubject<ILabel>(new Label(id + "Description", id)));
            action.Setup(a => a.CommandFeed).Returns(new BehaviorSubject<ILabel>(new Label(id + "Button", id, id + "Tooltip")));
            action.Setup(a => a.HasErrorFeed).Returns(hasError);
            return action.Object;
        }

        [Fact]
        public void QuickActions_FollowTheRequestedIds_WithTranslatedLabelsThatFollowTheirFeeds()
        {
            var language = new Subject<Unit>();
            string suffix = "";
            var translator = new Mock<ITranslator>();
            translator.Setup(t => t.LanguageChangeFeed).Returns(language);
            translator.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key + suffix);
            var vpnTitle = new BehaviorSubject<ILabel>(new Label("QuickActionVpn", "QuickActionVpnTitle"));
            var vpnError = new BehaviorSubject<bool>(false);
            var provider = new QuickActionsProvider(new[]
            {
                Action("SmartScan", new BehaviorSubject<ILabel>(new Label("QuickActionSmartScan", "a")), Observable.Return(false)),
                Action("Vpn", vpnTitle, vpnError)
            });
            var factory = new QuickActionViewModelFactory(provider, translator.Object);

            var actions = factory.Create("Vpn", "Unknown", "SmartScan").ToList();
            Assert.Equal(new object[] { "imgVpn", "imgSmartScan" }, actions.Select(a => a.Icon));
            var vpn = actions[0];
            Assert.Equal(("QuickActionVpn", "QuickActionVpnTitle"), (vpn.TitleLabel.Text, vpn.TitleLabel.AutomationId));
            Assert.Null(vpn.TitleLabel.Tooltip);
            Assert.Equal("VpnTooltip", vpn.CommandLabel.Tooltip);

            vpnTitle.OnNext(new Label("QuickActionVpnConnected", "QuickActionVpnTitle"));
            vpnError.OnNext(true);
            suffix = "-de";
            language.OnNext(Unit.Default);
            Assert.Equal("QuickActionVpnConnected-de", vpn.TitleLabel.Text);
            Assert.Equal("VpnDescription-de", vpn.DescriptionLabel.Text);
            Assert.True(vpn.HasError);
            Assert.Throws<ArgumentException>(() => provider.GetByIds());
        }

        private static MCRecordData Banner(string id, long shownAt, string subject = "DashboardBanner", string mode = "UI Replacement", string state = "NEW", bool viewable = true, double hoursLeft = 1) =>
            new MCRecordData
            {
                MessageId = id,
                MessageSubject = subject,
                MessageMode = mode,
                MessageState = state,
                MessageViewableState = viewable,
                MessageDisplayTimeStamp = shownAt,
                MessageContentVersion = 2,
                MessageExpirationTimeStamp = DateTimeOffset.UtcNow.AddHours(hoursLeft).ToUnixTimeMilliseconds()
            };

        [Fact]
        public void BannerMessage_IsTheLatestLiveViewableDashboardBanner()
        {
            var scripts = new Mock<IScriptStorage>();
            scripts.Setup(s => s.GetBridgeScript(1)).Returns("bridge");
            var contents = new Mock<IContentStorage>();
            var content = new Mock<IWebContent>().Object;
            contents.Setup(c => c.GetContent("newest", 2)).Returns(content);
            var evaluator = new Mock<INcpEvaluator>();
            evaluator.Setup(e => e.Initialize(It.IsAny<MCRecordData>())).Returns((MCRecordData r) => Dalrotia.Spotlight.UI.Common.Ncp.Data.MessageId.From(r));
            var bridge = new Mock<INativeBridge>().Object;
            var factory = new Mock<IFactory<DisplayContext, INativeBridge, INcpEvaluator>>();
            factory.Setup(f => f.Create(DisplayContext.DashboardBanner, bridge)).Returns(evaluator.Object);
            var clock = new Mock<IClock>();
            clock.Setup(c => c.UtcNow).Returns(DateTime.UtcNow);
            var converter = new BannerMessageConverter(scripts.Object, contents.Object, factory.Object, bridge, clock.Object);

            var model = converter.Convert(new[]
            {
                Banner("older", 1, mode: "ui_replacement"),
                Banner("newest", 5),
                Banner("deleted", 9, state: "DELETED"),
                Banner("expired", 9, hoursLeft: -1),
                Banner("hidden", 9, viewable: false),
                Banner("alert", 9, mode: "ALERT"),
                Banner("inbox", 9, subject: "Inbox")
            }).ValueOrThrow("no banner");

            Assert.Equal(("newest", "bridge"), (model.MessageId.Id, model.BridgeScript));
            Assert.Same(content, model.Content);
            Assert.False(converter.Convert(new[] { Banner("deleted", 9, state: "DELETED") }).HasValue());
        }

        [Fact]
        public void BannerCloseAlert_IsAnsweredInTheWindow_WithTheListenersStatus()
        {
            var handler = new NcpAlertApiHandler();
            var client = new Mock<INcpServiceClient>();
            var callback = new NcpBannerClientCallback(client.Object, handler);
            CloseAlertEventArgs closed = null;
            handler.CloseAlertInvoked += (_, e) =>
            {
                closed = e;
                e.Result = Status.Success;
            };

            var reply = callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.CloseAlert, Arguments = "{\"messageId\":\"b1\",\"closingReason\":\"dismiss\"}" });

            Assert.Equal((true, Status.Success), (reply.Result, reply.Payload));
            Assert.Equal(("b1", "dismiss"), (closed.MessageId, closed.ClosingReason));
            Assert.False(callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.Display, Arguments = "{}" }).Result);
            Assert.False(callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.CloseAlert, Arguments = "{\"closingReason\":\"x\"}" }).Result);
            client.Verify(c => c.SendCallbackCommand<Status>(It.IsAny<NcpSendCommandArgs>()), Times.Never);
        }

        [Fact]
        public void BannerCloseAlert_WhenNoBannerMessageExists_IsStillAnsweredByTheLaterListeners()
        {
            var ncp = new Mock<Dalrotia.Spotlight.UI.Plugin.Ncp.Services.INcpService>();
            ncp.Setup(n => n.FetchRecords()).Returns(new[] { Banner("deleted", 9, state: "DELETED") });
            var converter = new BannerMessageConverter(new Mock<IScriptStorage>().Object, new Mock<IContentStorage>().Object,
                new Mock<IFactory<DisplayContext, INativeBridge, INcpEvaluator>>().Object, new Mock<INativeBridge>().Object, new Mock<IClock>().Object);
            var mainContent = new Mock<IMainContent>();
            mainContent.Setup(m => m.IsOverlayShown).Returns(Dalrotia.Spotlight.Core.Ui.Reactive.ReactiveProperty.CreateUpdateable(false));
            var handler = new NcpAlertApiHandler();
            var callback = new NcpBannerClientCallback(new Mock<INcpServiceClient>().Object, handler);
            new BannerViewModel(mainContent.Object, new BannerMessageProvider(ncp.Object, converter, new TaskRunner()), handler,
                new Mock<INcpTelemetryServiceClient>().Object, new Mock<INcpCloseReasonConverter>().Object, new Mock<ILicenseServiceClient>().Object);
            CloseAlertEventArgs closed = null;
            handler.CloseAlertInvoked += (_, e) =>
            {
                closed = e;
                e.Result = Status.Success;
            };

            var reply = callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.CloseAlert, Arguments = "{\"messageId\":\"m1\",\"closingReason\":\"dismiss\"}" });

            Assert.Equal((true, Status.Success), (reply.Result, reply.Payload));
            Assert.Equal("m1", closed.MessageId);
        }
    }
}
