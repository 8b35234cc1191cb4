using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Moq;
using Xunit;
using DashboardStates = Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States;
using QuickActionStates = Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States;

namespace Spotlight.Tests.VpnUi
{
    // The VPN plug-in of the main window on the connection states the VPN service reports
    // (IVpnServiceClient): the state machine the dashboard and the quick action follow, what each
    // shows and does, the embargo guard on connecting and the tile.
    public class VpnUiTests
    {
        private readonly Mock<IVpnServiceClient> _vpn = new Mock<IVpnServiceClient>();
        private readonly Mock<ITaskRunner> _taskRunner = new Mock<ITaskRunner>();

        public VpnUiTests()
        {
            _taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Action>())).Callback((Action action) => action());
            _vpn.Setup(v => v.GetStatus()).Returns(new VpnConnectionStatusResponse { Response = EResponse.Ok, Status = VpnConnectionStatus.Disconnected });
        }

        private void Report(VpnConnectionStatus status, VpnErrorCode error = VpnErrorCode.NoError) =>
            _vpn.Raise(v => v.StatusChanged += null, _vpn.Object, new VpnConnectionStatusEventArgs { Status = status, ErrorCode = error });

        private void ReportTraffic(ulong used, ulong limit) =>
            _vpn.Raise(v => v.TrafficChanged += null, _vpn.Object, new VpnTrafficEventArgs { TrafficData = new TrafficData { UsedTraffic = used, TrafficLimit = limit } });

        private List<DashboardStates.IState> FollowDashboard()
        {
            var states = new List<DashboardStates.IState>();
            var factory = new DashboardStates.StateFactory();
            new VpnStateMachine(_vpn.Object, _taskRunner.Object).StateFeed.Subscribe(transition => states.Add(factory.Create(transition)));
            return states;
        }

        [Fact]
        public void Dashboard_FollowsTheServiceStatus_FromTheInitialStatusOn()
        {
            var states = FollowDashboard();

            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.OrdinaryDisconnect), states[states.Count - 1]);
            Assert.False(states[states.Count - 1].HasError);
            Assert.Equal(ActionDescriptor.TurnOnVpn, states[states.Count - 1].Command.Action);

            Report(VpnConnectionStatus.Connecting);
            Assert.IsType<DashboardStates.Connecting>(states[states.Count - 1]);
            Report(VpnConnectionStatus.Connected);
            Assert.IsType<DashboardStates.Connected>(states[states.Count - 1]);
            Assert.Equal(ActionDescriptor.TurnOffVpn, states[states.Count - 1].Command.Action);
            Report(VpnConnectionStatus.Disconnecting);
            Report(VpnConnectionStatus.Disconnected);

            var last = states[states.Count - 1];
            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.OrdinaryDisconnect), last);
            Assert.False(last.HasError);
        }

        [Fact]
        public void Dashboard_ShowsAFailedAttemptAndADroppedConnection_AsErrorsToRetry()
        {
            var states = FollowDashboard();

            Report(VpnConnectionStatus.Connecting);
            Report(VpnConnectionStatus.Disconnected);
            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.ConnectionAttemptFailed), states[states.Count - 1]);
            Assert.True(states[states.Count - 1].HasError);
            Assert.Equal(ActionDescriptor.Retry, states[states.Count - 1].Command.Action);

            Report(VpnConnectionStatus.Connected);
            Report(VpnConnectionStatus.Disconnected, VpnErrorCode.NetworkError);
            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.ConnectionDropped), states[states.Count - 1]);
        }

        [Fact]
        public void Dashboard_OffersTheUpgrade_WhenTheTrialTrafficIsUsedUp()
        {
            var states = FollowDashboard();
            Report(VpnConnectionStatus.Connected);

            ReportTraffic(500, 500);
            Report(VpnConnectionStatus.Disconnected);

            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.TrafficLimitReached), states[states.Count - 1]);
            Assert.Equal(ActionDescriptor.Upgrade, states[states.Count - 1].Command.Action);

            // A limit of zero is no limit.
            ReportTraffic(500, 0);
            Report(VpnConnectionStatus.Connected);
            Report(VpnConnectionStatus.Disconnected);
            Assert.Equal(new DashboardStates.Disconnected(DashboardStates.DisconnectedReason.OrdinaryDisconnect), states[states.Count - 1]);
        }

        [Fact]
        public void QuickAction_RunsTheActionOfTheState_ThroughTheConnectGuard()
        {
            var commands = new Mock<IAppCommandsDispatcher>();
            commands.Setup(c => c.DispatchAsync(It.IsAny<string>())).Returns(Task.CompletedTask);
            var upsell = new Mock<IUpsellFlow>();
            var guard = new Mock<IVpnConnectGuard>();
            guard.Setup(g => g.GuardAsync(It.IsAny<Func<Task>>())).Returns((Func<Task> action) => action());
            var telemetry = new Mock<IDashboardTelemetry>();
            telemetry.Setup(t => t.ButtonClick(It.IsAny<string>())).Returns(new Mock<ITelemetryEvent>().Object);
            var quickAction = new VpnQuickAction(commands.Object, new QuickActionStates.StateFactory(), telemetry.Object,
                new VpnStateMachine(_vpn.Object, _taskRunner.Object), upsell.Object, guard.Object);

            quickAction.Command.Execute(null);
            commands.Verify(c => c.DispatchAsync("TurnOnVpnCommand"));
            guard.Verify(g => g.GuardAsync(It.IsAny<Func<Task>>()), Times.Once);

            // No action while a connection is being made.
            Report(VpnConnectionStatus.Connecting);
            Assert.False(quickAction.Command.CanExecute(null));

            Report(VpnConnectionStatus.Connected);
            quickAction.Command.Execute(null);
            commands.Verify(c => c.DispatchAsync("TurnOffVpnCommand"));
            guard.Verify(g => g.GuardAsync(It.IsAny<Func<Task>>()), Times.Once);

            ReportTraffic(10, 10);
            Report(VpnConnectionStatus.Disconnected);
            bool? hasError = null;
            quickAction.HasErrorFeed.Subscribe(error => hasError = error);
            Assert.True(hasError);
            quickAction.Command.Execute(null);
            upsell.Verify(u => u.RunAsync(UrlSource.DashboardTileActionSection, "traffic_limit", null));
            telemetry.Verify(t => t.ButtonClick("Upgrade"));
        }

        [Fact]
        public void ConnectGuard_ShowsTheEmbargoNotice_InsteadOfConnecting()
        {
            var status = new Mock<IReactiveProperty<TradeComplianceStatus>>();
            var compliance = new Mock<IFeatureTradeComplianceStatusProvider>();
            compliance.Setup(c => c.GetStatus(VpnFeature.Connect)).Returns(status.Object);
            var messageBox = new Mock<Dalrotia.Spotlight.UI.Common.Interfaces.IMessageBox>();
            var translator = new Mock<ITranslator>();
            translator.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            var guard = new VpnConnectGuard(compliance.Object, messageBox.Object, new Lazy<VpnInfoDialogViewModel>(() => null), translator.Object);
            var connects = 0;

            status.Setup(s => s.Value).Returns(TradeComplianceStatus.Compliant);
            guard.Guard(() => connects++);
            Assert.Equal(1, connects);

            status.Setup(s => s.Value).Returns(TradeComplianceStatus.Embargoed);
            guard.Guard(() => connects++);
            Assert.Equal(1, connects);
            messageBox.Verify(m => m.Show((Dalrotia.Spotlight.Core.Ui.Foundation.IViewModel)null, "VpnEmbargoOverlayTitle", It.IsAny<string>(), null));
        }

        [Fact]
        public void Tile_OpensTheVpnPage_OrTheSeparateVpnApp()
        {
            var settings = new Mock<IVpnSettings>();
            var page = new Mock<ICommand>().Object;
            var navigation = new Mock<INavigationCommandFactory>();
            navigation.Setup(n => n.Create<VpnViewModel>()).Returns(page);
            var external = new Mock<IExternalVpnCommand>().Object;
            var externalFactory = new Mock<IFactory<IExternalVpnCommand>>();
            externalFactory.Setup(f => f.Create()).Returns(external);
            var tiles = new VpnTileFactory(settings.Object, navigation.Object, externalFactory.Object);

            Assert.Same(external, tiles.CreateTile().Command);
            settings.Setup(s => s.IsIntegrated).Returns(true);
            Assert.Same(page, tiles.CreateTile().Command);
        }
    }
}
