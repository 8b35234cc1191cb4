using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using Dalrotia.Spotlight.Service.Plugin.Vpn;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Services;
using Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService;
using Dalrotia.Win.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Xunit;

namespace Spotlight.Tests.Vpn
{
    // What the VPN plug-in decides on the connection, Wi-Fi and notification states the test gives it.
    public class VpnTests
    {
        private readonly Mock<IVpnService> _vpn = new Mock<IVpnService>();
        private readonly Dictionary<string, Action<Message>> _subscriptions = new Dictionary<string, Action<Message>>();

        public VpnTests()
        {
            _vpn.Setup(v => v.Subscribe(It.IsAny<string>(), It.IsAny<Action<Message>>()))
                .Callback<string, Action<Message>>((command, handler) => _subscriptions[command] = handler);
        }

        [Fact]
        public void StatusNotifications_BecomeTheConnectionStateClientsSee()
        {
            var host = new VpnServiceHost(null, _vpn.Object, new Mock<IVpnServiceController>().Object,
                new GlobalSettings(new ServiceCore.StagingTests.Storage()), new TaskRunner());
            var seen = new List<string>();
            host.StatusChanged += (s, e) => seen.Add($"{e.Status} {e.ErrorCode}");

            foreach (var (status, error) in new[] { ("Connecting", "0"), ("connected", "0"), ("Disconnected", "7"), ("rebooting", "999") })
            {
                var message = Message.CreateNotification("status");
                message.Params = new JObject { ["status"] = status, ["error"] = error };
                _subscriptions["status"](message);
            }

            Assert.Equal(new[] { "Connecting NoError", "Connected NoError", $"{VpnConnectionStatus.Disconnected} TrafficLimitReached", "Invalid NoError" }, seen);
            Assert.Equal(VpnConnectionStatus.Invalid, host.GetStatus().Status);
        }

        [Fact]
        public async Task ARequestPendingWhenTheTunnelServiceRestarts_EndsWithoutAnAnswer_AndTheNextGoesToTheNewConnection()
        {
            // the first connection answers the integration request, then the tunnel service restarts
            var first = new Mock<IService>();
            first.Setup(s => s.Request(It.Is<Message>(m => m.Method == "spotlightVpnIntegrated"), It.IsAny<Action<Message>>(), It.IsAny<Action<Message>>()))
                .Callback<Message, Action<Message>, Action<Message>>((request, answer, error) => answer(new Message()));
            var second = new Mock<IService>();
            second.Setup(s => s.Request(It.IsAny<Message>(), It.IsAny<Action<Message>>(), It.IsAny<Action<Message>>()))
                .Callback<Message, Action<Message>, Action<Message>>((request, answer, error) => answer(new Message { Result = "on" }));
            var connector = new Mock<IVpnServiceConnector>();
            connector.SetupSequence(c => c.ConnectAsync(It.IsAny<CancellationToken>())).ReturnsAsync(first.Object).ReturnsAsync(second.Object);
            var startEvent = new Mock<IVpnSharedStartEvent>();
            startEvent.Setup(e => e.Create()).Returns(new EventWaitHandle(false, EventResetMode.AutoReset));
            var restarted = new TaskCompletionSource<WaitOrTimerCallback>(TaskCreationOptions.RunContinuationsAsynchronously);
            var threadPool = new Mock<IThreadPool>();
            threadPool.Setup(p => p.RegisterWaitForSingleObject(It.IsAny<WaitHandle>(), It.IsAny<WaitOrTimerCallback>()))
                .Callback<WaitHandle, WaitOrTimerCallback>((handle, callback) => restarted.SetResult(callback));
            using (var service = new VpnService(connector.Object, startEvent.Object, Mock.Of<IVpnSettings>(), new TaskRunner(), threadPool.Object))
            {
                var reconnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                service.Reconnected += (sender, args) => reconnected.TrySetResult(true);
                var onRestart = await restarted.Task;

                var pending = service.Request("status");
                onRestart(null, false);

                Assert.Same(pending, await Task.WhenAny(pending, Task.Delay(TimeSpan.FromSeconds(10))));
                Assert.Null(await pending);
                await reconnected.Task;
                Assert.Equal("on", (string)await service.Request("status"));
            }
        }

        [Fact]
        public void WifiScan_FindsTheOpenNetworksNotYetUntrusted_AndResolveUntrustsEach()
        {
            var resolved = new TaskCompletionSource<ResolveFinishedEventArgs>();
            var resolver = ScannedWifiResolver("[{Id:'1',Ssid:'Cafe',SecurityMode:'Unsecure',TrustMode:'Trusted'},{Id:'2',Ssid:'Home',SecurityMode:'Secure'}," +
                "{Id:'3',Ssid:'Airport',SecurityMode:'Unsecure',TrustMode:'Untrusted'},{Id:'4',Ssid:'Hotel',SecurityMode:'Unsecure'}]", resolved, out var scanned);
            Assert.Equal(2ul, scanned.Findings.Single().Value);
            Assert.Equal(new[] { "Cafe", "Hotel" }, resolver.GetDetails(IssueType.UnsecureWifi).Cast<Dalrotia.Spotlight.Common.Interface.Issues.Details.UnsecureWifi>().Select(w => w.Ssid));

            resolver.StartResolve(1, Enumerable.Empty<IIssueDetail>());
            Assert.True(resolved.Task.Wait(5000));
            _vpn.Verify(v => v.Request("wifis/untrust", It.Is<JToken>(id => (string)id == "1")));
            _vpn.Verify(v => v.Request("wifis/untrust", It.Is<JToken>(id => (string)id == "4")));
        }

        [Fact]
        public void WifiResolve_LeavesTheExcludedNetworksTrusted()
        {
            var resolved = new TaskCompletionSource<ResolveFinishedEventArgs>();
            var resolver = ScannedWifiResolver("[{Id:'1',Ssid:'Cafe',SecurityMode:'Unsecure'},{Id:'4',Ssid:'Hotel',SecurityMode:'Unsecure'}]", resolved, out _);

            resolver.StartResolve(1, new[] { new Dalrotia.Spotlight.Common.Interface.Issues.Details.UnsecureWifi("1", State.Detected, "Cafe") });

            Assert.True(resolved.Task.Wait(5000));
            _vpn.Verify(v => v.Request("wifis/untrust", It.Is<JToken>(id => (string)id == "4")));
            _vpn.Verify(v => v.Request("wifis/untrust", It.Is<JToken>(id => (string)id == "1")), Times.Never);
            Assert.Equal(1ul, resolved.Task.Result.ResolvedItems.Single().Value);
            Assert.Equal(new[] { State.Detected, State.Resolved }, resolver.GetDetails(IssueType.UnsecureWifi).Select(w => w.State).ToArray());
        }

        private VpnScanResolver ScannedWifiResolver(string wifis, TaskCompletionSource<ResolveFinishedEventArgs> resolved, out ScanFinishedEventArgs scan)
        {
            _vpn.Setup(v => v.Request("wifis/getAll")).ReturnsAsync(JArray.Parse(wifis));
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.ReadInteger(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int>())).Returns((string k, string n, int d) => d);
            var resolver = new VpnScanResolver(new WiFiManager(_vpn.Object), registry.Object);
            var scanned = new TaskCompletionSource<ScanFinishedEventArgs>();
            resolver.ScanFinished += (s, e) => scanned.TrySetResult(e);
            resolver.ResolveFinished += (s, e) => resolved.TrySetResult(e);
            resolver.StartScan(1, CancellationToken.None, default(ScanContext));
            Assert.True(scanned.Task.Wait(5000));
            scan = scanned.Task.Result;
            return resolver;
        }

        [Fact]
        public void VpnEvents_GoToTheMessagingService_OnlyWhenItsEventsAreOnAndItKnowsTheEvent()
        {
            var feature = new Mock<IVpnFeature>();
            var ncp = new Strategy("ncp");
            var ipm = new Strategy("ipm");
            var factory = new VpnNotificationStrategyFactory(feature.Object, ncp, ipm);

            Assert.Same(ipm, factory.Create(Trigger.Create("vpn_unsafe_wifi_detected")));
            feature.Setup(f => f.IsEnabled()).Returns(true);
            Assert.Same(ncp, factory.Create(Trigger.Create("vpn_unsafe_wifi_detected")));
            Assert.Same(ipm, factory.Create(Trigger.Create("vpn_killswitch")));
        }

        [Fact]
        public void ExposedIpNotice_WaitsForVpnOffAndABrowser_ShowsTheMaskedAddress_AndRestsAWeek()
        {
            var now = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var status = VpnConnectionStatus.Connected;
            var settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
            var (detector, timer, vpnHost, published) = CreateDetector(TimeSpan.FromDays(50), () => status, settings, now);
            vpnHost.Raise(h => h.IpRefreshed += null, vpnHost.Object, new VpnIpEventArgs { IpData = new IpData { Ip = "203.0.113.7" } });

            detector.HandleSessionChange(SessionChangeReason.SessionLogon, 1);
            timer.Verify(t => t.Start(TimeSpan.FromMinutes(10)));
            timer.Raise(t => t.Elapsed += null, timer.Object, EventArgs.Empty);
            Assert.Empty(published);

            status = VpnConnectionStatus.Disconnected;
            timer.Raise(t => t.Elapsed += null, timer.Object, EventArgs.Empty);
            Assert.Equal("vpn_ip_exposed 203.0.113.***", published.Single());
            timer.Verify(t => t.Stop());
            Assert.Equal(now, settings.Read(SettingsSections.Ncp_IpExposed, "IpExposedMessageShown", DateTime.MinValue));

            detector.HandleSessionChange(SessionChangeReason.SessionUnlock, 1);
            timer.Verify(t => t.Start(It.IsAny<TimeSpan>()), Times.Once);
        }

        [Fact]
        public void ExposedIpNotice_IsNotConsideredInTheFirst45Days()
        {
            var (detector, timer, _, _) = CreateDetector(TimeSpan.FromDays(44), () => VpnConnectionStatus.Disconnected,
                new GlobalSettings(new ServiceCore.StagingTests.Storage()), DateTime.UtcNow);

            detector.HandleSessionChange(SessionChangeReason.SessionLogon, 1);

            timer.Verify(t => t.Start(It.IsAny<TimeSpan>()), Times.Never);
        }

        private static (IpExposedDetector, Mock<IPeriodicTimer>, Mock<IVpnServiceHost>, List<string>) CreateDetector(
            TimeSpan sinceInstallation, Func<VpnConnectionStatus> status, GlobalSettings settings, DateTime now)
        {
            var timer = new Mock<IPeriodicTimer>();
            var installationDate = new Mock<ISpotlightInstallationDate>();
            installationDate.Setup(d => d.ElapsedTime).Returns(Maybe.Some(sinceInstallation));
            var settingsFactory = new Mock<ISettingsFactory>();
            settingsFactory.Setup(f => f.GetCurrentActiveUser()).Returns(Maybe.Some<ISettings>(settings));
            var statusProvider = new Mock<IVpnConnectionStatusProvider>();
            statusProvider.Setup(p => p.GetStatus()).Returns(status);
            var browsers = new Mock<IRunningBrowsers>();
            browsers.Setup(b => b.IsAnyBrowserRunning()).Returns(true);
            var clock = new Mock<IClock>();
            clock.Setup(c => c.UtcNow).Returns(now);
            var vpnHost = new Mock<IVpnServiceHost>();
            var ncp = new Strategy("ncp");
            var detector = new IpExposedDetector(timer.Object, installationDate.Object, settingsFactory.Object, statusProvider.Object,
                browsers.Object, clock.Object, ncp, vpnHost.Object, new ExposedIpAddressStorage());
            return (detector, timer, vpnHost, ncp.Published);
        }

        private sealed class Strategy : IVpnNcpNotificationStrategy, IVpnIpmNotificationStrategy
        {
            public Strategy(string name) => Name = name;

            public string Name { get; }

            public List<string> Published { get; } = new List<string>();

            public void Publish(Trigger trigger) =>
                Published.Add(trigger.Name + " " + string.Join(" ", trigger.Parameters?.Values ?? (IEnumerable<string>)new string[0]));
        }
    }
}
