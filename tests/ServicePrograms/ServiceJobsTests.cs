using System;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Services.TradeCompliance;
using DryIoc;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// Jobs of the service's pipe hosts, each resolved from the service's container as ServiceRunner
    /// builds it. Mono has no COM, so the one Windows part replaced is the network list manager
    /// (Windows' connectivity COM object) that the scanners' constructors reach.
    /// </summary>
    public class ServiceJobsTests
    {
        private const string ProtocolsKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\";

        private static readonly Lazy<IContainer> Container = new Lazy<IContainer>(() =>
        {
            var container = new ServiceContainer().Container;
            container.RegisterInstance(Mock.Of<IInternetConnectionMonitor>());
            container.RegisterInstance(Mock.Of<INetworkListManager>());
            container.RegisterInstance(Mock.Of<IHttpPing>());
            return container;
        });

        [Fact]
        public void The_tray_status_is_computed_from_the_service_state_and_follows_the_inbox()
        {
            var systray = Container.Value.Resolve<IHostSystrayService>();
            var records = Container.Value.Resolve<INcpStorage>().MCRecord;
            var messageId = Guid.NewGuid().ToString();
            var expiredId = Guid.NewGuid().ToString();
            SystrayStatus changed = null;
            systray.StatusChanged += (sender, args) => changed = args.Status;
            var unreadBefore = systray.GetStatus().Status.UnreadMessageCount;
            try
            {
                records.SaveMCRecord(new MCRecordData { MessageId = messageId, MessageMode = "INBOX", MessageViewableState = true, MessageState = "UNREAD",
                    MessageExpirationTimeStamp = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds() });
                // the inbox window does not list an expired message
                records.SaveMCRecord(new MCRecordData { MessageId = expiredId, MessageMode = "INBOX", MessageViewableState = true, MessageState = "UNREAD",
                    MessageExpirationTimeStamp = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeMilliseconds() });

                var status = systray.GetStatus().Status;
                Assert.Equal(unreadBefore + 1, status.UnreadMessageCount);
                Assert.Equal(unreadBefore + 1, changed?.UnreadMessageCount);
                // the VPN connect feature is not known to be compliant here
                Assert.Equal(VpnStatus.Unavailable, status.VpnStatus);

                // a blocking verifier joins the feature's: its compliance changes (Unknown to NotCompliant), and the tray hears of it
                changed = null;
                Container.Value.Resolve<IFeatureTradeComplianceVerifierRegistry>().AddVerifier(VpnFeature.Connect,
                    Mock.Of<ITradeComplianceVerifier>(v => v.Status == new UpdatableObservableProperty<TradeComplianceStatus>(TradeComplianceStatus.Blocked)));
                Assert.Equal(VpnStatus.Unavailable, changed?.VpnStatus);
            }
            finally
            {
                records.DeleteMCRecord(messageId);
                records.DeleteMCRecord(expiredId);
            }
        }

        [Fact]
        public void The_web_pages_TLS_settings_are_enforced_and_restored()
        {
            var host = Container.Value.Resolve<ISecurityProtocolsServiceHost>();
            var registry = Container.Value.Resolve<IRegistry>();

            Assert.Equal(EResponse.Ok, host.EnforceTls12OrAbove().Response);
            Assert.Equal(0, registry.GetValue(ProtocolsKey + @"TLS 1.0\Client", "Enabled", null));
            Assert.Equal(1, registry.GetValue(ProtocolsKey + @"TLS 1.0\Client", "DisabledByDefault", null));
            Assert.Equal(1, registry.GetValue(ProtocolsKey + @"TLS 1.2\Client", "Enabled", null));

            Assert.Equal(EResponse.Ok, host.RestoreConfiguration(new SecurityProtocolsRestoreConfigurationArgs()).Response);
            Assert.False(registry.ContainsKey(null, ProtocolsKey + "TLS 1.0"));
            Assert.False(registry.ContainsKey(null, ProtocolsKey + "TLS 1.2"));
        }
    }
}
