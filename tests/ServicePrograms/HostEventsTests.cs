using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Database.PersistentData;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIoc;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// Events the service's hosts raise go on to the main window's client services, under the names and
    /// with the arguments of the events those declare. The pipe to the main window records what is sent.
    /// </summary>
    public class HostEventsTests
    {
        [Fact]
        public void An_intruder_rule_change_in_the_engine_is_sent_to_the_firewall_page()
        {
            using var service = new ServiceContainer();
            var container = service.Container;
            var sent = Pipe(container);
            // the endpoint protection engine's firewall, installed, licensed and chosen for this product
            var engine = new Mock<IFirewallConfiguratorApi>();
            engine.SetReturnsDefault<Result<bool, EpSdkError>>(true);
            container.RegisterInstance(Mock.Of<IEpSdkFirewallConfiguratorApiFactory>(f => f.Create() == engine.Object), IfAlreadyRegistered.Replace);
            container.RegisterInstance(Mock.Of<IEpSdkFirewallApiFactory>(f => f.Create() == Mock.Of<IFirewallApi>()), IfAlreadyRegistered.Replace);
            container.RegisterInstance(Mock.Of<IEndpointProtectionInfo>(e => e.IsFirewallSupported), IfAlreadyRegistered.Replace);
            container.RegisterInstance(Mock.Of<ILicenseFeatureProvider>(l => l.HasFeature(LicenseFeature.EndpointSdkIntegration)), IfAlreadyRegistered.Replace);
            container.RegisterInstance(Mock.Of<IProductFeatureSet>(f => f.Contains("IntegratedFirewallSdk") == true), IfAlreadyRegistered.Replace);
            // Windows' list of networks
            container.RegisterInstance(Mock.Of<INetworkListManager>(), IfAlreadyRegistered.Replace);
            container.Resolve(typeof(IFirewallServiceHost));

            // an intruder blocked by the engine changes its intruder rules
            engine.Raise(e => e.IdsChanged += null, EventArgs.Empty);
            Assert.Contains(sent, e => e.Event == "IFirewallServiceClient.IntruderProtectionConfigurationChanged" && e.Args is DefaultArgs);
        }

        [Fact]
        public void A_trade_compliance_status_that_settles_after_the_main_window_connected_is_sent_to_it()
        {
            using var service = new ServiceContainer();
            var container = service.Container;
            var sent = Pipe(container);
            container.Resolve(typeof(ITradeComplianceServiceHost));
            try
            {
                // the connect services publish the user's profile: not approved for US trade
                container.Resolve<IAcpMessageBroker>().DispatchNotification(Notification.Create("POST", "/profiles", "launcher",
                    new SingleResourceDocument<ProfileInfoData>
                    {
                        Data = new Resource<ProfileInfoData>
                        {
                            Type = "profiles", Attributes = new ProfileInfoData { MailAddress = "ann@example.test", UsComplianceApproved = "false" }
                        }
                    }));
                Assert.True(SpinWait.SpinUntil(() => sent.Any(e => e.Event == "ITradeComplianceServiceClient.StatusChanged"
                    && ((StatusChangedArgs)e.Args).Status == TradeComplianceStatus.Embargo), TimeSpan.FromSeconds(10)));
            }
            finally
            {
                container.Resolve<ISecurePersistentData>().Delete("TradeCompliance", "Status");
                container.Resolve<ISecureDatabaseService>().Flush();
            }
        }

        private static ConcurrentQueue<(string Event, DefaultArgs Args)> Pipe(IContainer container)
        {
            var sent = new ConcurrentQueue<(string Event, DefaultArgs Args)>();
            var pipe = new Mock<IHostCommunicationService>();
            pipe.Setup(p => p.SendEvent(It.IsAny<Type>(), It.IsAny<string>(), It.IsAny<DefaultArgs>()))
                .Callback((Type client, string name, DefaultArgs args) => sent.Enqueue(($"{client.Name}.{name}", args)));
            container.RegisterInstance(pipe.Object, IfAlreadyRegistered.Replace);
            return sent;
        }
    }
}
