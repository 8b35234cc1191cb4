using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Newtonsoft.Json.Linq;
using Xunit;
using IFirewall = Dalrotia.Spotlight.Service.Plugin.Firewall.IFirewall;
using IpRule = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.IpRule;
using ProductRuleAction = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.RuleAction;
using SdkRuleAction = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleAction;

namespace Spotlight.Tests.Firewall
{
    /// <summary>
    /// The firewall plug-in composed from its exports as the service loads it, over the endpoint protection
    /// engine's firewall (played by the test: its rules, settings and alerts) and the Windows firewall.
    /// </summary>
    public class FirewallServiceTests : IDisposable
    {
        private readonly Engine _engine = new Engine();
        private readonly HashSet<LicenseFeature> _features = new HashSet<LicenseFeature> { LicenseFeature.EndpointSdkIntegration };
        private readonly Mock<ILicenseFeatureProvider> _licence = new Mock<ILicenseFeatureProvider>();
        private readonly Mock<IEndpointProtectionInfo> _endpointProtection = new Mock<IEndpointProtectionInfo>();
        private readonly Mock<IFirewallManager> _windows = new Mock<IFirewallManager>();
        private readonly GlobalSettings _settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SpotlightFirewallTests", Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public FirewallServiceTests()
        {
            Directory.CreateDirectory(_folder);
            _licence.Setup(l => l.HasFeature(It.IsAny<LicenseFeature>())).Returns((LicenseFeature f) => _features.Contains(f));
            _endpointProtection.Setup(e => e.IsFirewallSupported).Returns(true);
            _windows.Setup(w => w.RegisteredProducts).Returns(new List<WindowsFirewallHelper.FirewallProduct>());
            var features = new Mock<IProductFeatureSet>();
            features.Setup(f => f.Contains(It.IsAny<string>())).Returns((string name) => (bool?)(name == "IntegratedFirewallSdk" || name == "SmartScanFirewallEnabled"));
            var debug = new Mock<IDebugOverrides>();
            debug.Setup(d => d.Get<bool>(It.IsAny<string>())).Returns(Maybe<bool>.None);
            var fileSystem = Mock.Of<IFileSystemBackend>(fs => fs.GetDiskAvailableFreeSpace(It.IsAny<string>()) == long.MaxValue);

            _container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            _container.RegisterInstance(_container);
            _container.RegisterExports(typeof(IFirewall).Assembly, typeof(ProductDefinitions).Assembly,
                typeof(Dalrotia.Common.Utils.Serialization.IJsonConverter).Assembly, typeof(FirewallProviderType).Assembly);
            // The service core's export of the factory that makes the composite firewall.
            _container.RegisterExports(new[] { typeof(Dalrotia.Spotlight.Service.Core.Factory<>) });
            _container.RegisterInstance(Mock.Of<IEpSdkFirewallApiFactory>(f => f.Create() == _engine), ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(Mock.Of<IEpSdkFirewallConfiguratorApiFactory>(f => f.Create() == _engine), ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(_endpointProtection.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(_licence.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(features.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(debug.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(_windows.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(new Mock<INetworkListManager>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance<IGlobalSettings>(_settings, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance<IDatabaseService>(new DatabaseService(Path.Combine(_folder, "brain.db"),
                new Lazy<ITelemetryServiceHost>(() => null), fileSystem, null, new RetryPolicyFactory()), ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(new Mock<IEventTracker>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(new Mock<Dalrotia.Spotlight.Core.Telemetry.ITelemetry>().Object);
            _container.RegisterInstance(new Mock<IHostCommunicationService>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheProductFirewallIsUsedWhenLicensedAndSupported_OtherwiseTheWindowsFirewall()
        {
            var firewall = _container.Resolve<IFirewall>();
            Assert.Equal(FirewallProviderType.EndpointProtection, firewall.ProviderType);
            // The engine is started for the firewall the user left on, with trusted apps allowed where the engine cannot change that.
            Assert.Equal((true, true), (_engine.EngineEnabled, _engine.AutoAllowTrustedApps));

            var changes = new List<FirewallProviderType>();
            ((ICompositeFirewall)firewall).ProviderChanged += (s, e) => changes.Add(e);
            _features.Remove(LicenseFeature.EndpointSdkIntegration);
            _licence.Raise(l => l.Updated += null, EventArgs.Empty);
            Assert.Equal(FirewallProviderType.Windows, Assert.Single(changes));
            Assert.Equal(FirewallProviderType.Windows, firewall.ProviderType);
            Assert.False(_engine.EngineEnabled);

            _endpointProtection.Setup(e => e.IsFirewallSupported).Returns(false);
            Assert.False(_container.Resolve<IFirewall>() is ICompositeFirewall);
        }

        [Fact]
        public void AppRulesAreListedWithoutTheProductsOwnAllowRules_AndAddedUpdatedAndRemovedInTheEngine()
        {
            var ownApp = Path.Combine(ProductDefinitions.ProductFolder, "Spotlight.exe");
            _engine.Rules.AddRange(new[]
            {
                new FirewallRule { RuleId = "1", Path = ownApp, Action = SdkRuleAction.Allow, TrustLevel = FirewallTrustLevel.Trusted },
                new FirewallRule { RuleId = "2", Path = ownApp, Action = SdkRuleAction.Block },
                new FirewallRule { RuleId = "3", Path = @"C:\Apps\chat.exe", Action = SdkRuleAction.Ask, TrustLevel = FirewallTrustLevel.Trusted,
                    ApplicationCategory = RuleApplicationCategory.Application }
            });
            var firewall = _container.Resolve<IFirewall>();

            var rules = firewall.GetRules();
            Assert.Equal(new[] { "2", "3" }, rules.Select(r => r.Id));
            Assert.Equal((ProductRuleAction.Ask, TrustLevel.Trusted, AppCategory.MobileApp), (rules[1].RuleAction, rules[1].TrustLevel, rules[1].AppCategory));

            Assert.True(firewall.AddRule(@"C:\Apps\game.exe", ProductRuleAction.Allow));
            Assert.Equal(SdkRuleAction.Permit, _engine.Rules.Single(r => r.Path == @"C:\Apps\game.exe").Action);
            Assert.True(firewall.UpdateRule("3", ProductRuleAction.Block));
            Assert.Equal(SdkRuleAction.Block, _engine.Rules.Single(r => r.RuleId == "3").Action);
            Assert.False(firewall.UpdateRule("99", ProductRuleAction.Block));
            Assert.True(firewall.RemoveRule("2"));
            Assert.DoesNotContain(_engine.Rules, r => r.RuleId == "2");
        }

        [Fact]
        public void IntruderRules_AllowRulesAreHiddenAndDroppedOnceIntrudersAreBlocked_AndAnAddressIsCheckedFirst()
        {
            _engine.IpRules.AddRange(new[]
            {
                new IpRule { RuleId = "a", RemoteAddr = "10.0.0.8", RuleAction = IpRuleAction.Allow },
                new IpRule { RuleId = "b", RemoteAddr = "203.0.113.9", RuleAction = IpRuleAction.Block, LastChangeTime = "2026-03-02T10:00:00" }
            });
            var firewall = _container.Resolve<IFirewall>();

            var rule = Assert.Single(firewall.GetIpRules());
            Assert.Equal(("b", "203.0.113.9", ProductRuleAction.Block, new DateTime(2026, 3, 2, 10, 0, 0)), (rule.Id, rule.IpAddress, rule.RuleAction, rule.LastModified));
            Assert.Equal(AddIpRuleResult.ValidationFailed, firewall.AddIpRule("not an address", ProductRuleAction.Block));
            Assert.Equal(AddIpRuleResult.Success, firewall.AddIpRule("198.51.100.7", ProductRuleAction.Block));

            Assert.True(firewall.SetAutoBlockIntruders(true));
            Assert.Equal(new[] { "b", "c" }, _engine.IpRules.Select(r => r.RuleId));
        }

        [Fact]
        public void AnInspectedAppIsAnnounced_AndTheAnswerGoesToTheEngine_BlockOnceWithoutChangingTheConfiguration()
        {
            _engine.Rules.Add(new FirewallRule { RuleId = "7", Path = @"C:\Apps\chat.exe", Action = SdkRuleAction.Ask, TrustLevel = FirewallTrustLevel.Clean });
            var provider = _container.Resolve<IAppRulesNotificationProvider>();
            var triggers = new List<Trigger>();
            ((INotificationProvider)provider).Created += (s, e) => triggers.Add(e.Trigger);
            var firewall = _container.Resolve<IFirewall>();
            var changed = 0;
            firewall.ConfigurationChanged += (s, e) => changed++;

            _engine.Inspect(new FirewallAlert { InspectId = 41, RuleId = "7", Name = "Chat", Path = @"C:\Apps\chat.exe", InspectType = FirewallInspectType.Action });
            var trigger = Assert.Single(triggers);
            Assert.Equal("firewall_app_temporarily_blocked", trigger.Name);
            Assert.Equal(("41", "True", "NotSpecified", "True"),
                (trigger.Parameters["Id"], trigger.Parameters["Updated"], trigger.Parameters["TrustLevel"], trigger.Parameters["AutoAllowTrustedApps"]));

            Assert.True(firewall.ApplyInspectAnswer(41, ProductRuleAction.BlockOnce));
            Assert.Equal(0, changed);
            Assert.True(firewall.ApplyInspectAnswer(41, ProductRuleAction.Allow));
            Assert.Equal(1, changed);
            Assert.Equal(new[] { (41, SdkRuleAction.BlockOnce, true), (41, SdkRuleAction.Permit, false) }, _engine.Answers);
        }

        [Fact]
        public void AnIntruderIsAnnouncedOnlyWhileIntrudersAreBlocked_ARepeatWithinTheHourAsMultiple_AndStayingConnectedMutesTheNetworkForADay()
        {
            var network = Guid.NewGuid();
            var provider = _container.Resolve<IIpRulesTriggerStorage>();
            var triggers = new List<string>();
            ((INotificationProvider)provider).Created += (s, e) => triggers.Add(e.Trigger.Name);
            var cancelled = 0;
            ((INotificationProvider)provider).Canceled += (s, e) => cancelled++;
            _container.Resolve<IFirewall>();

            _engine.AutoBlockIntruders = false;
            _engine.Alert("r1", network);
            Assert.Empty(triggers);

            _engine.AutoBlockIntruders = true;
            _engine.Alert("r2", network);
            _engine.Alert("r3", network);
            Assert.Equal(new[] { "firewall_intruder_protection_alert", "firewall_intruder_protection_multiple_detection_alert" }, triggers);

            var handler = _container.ResolveMany<INotificationActionHandler>().Single(h => h.GetType().Name == "IntruderProtectionMultipleDetectionActionHandler");
            var action = new NotificationAction("stay_connected_and_block", new JObject { ["ConnectionName"] = "Cafe", ["NetworkId"] = network.ToString("B") });
            Assert.True(handler.CanHandle(null, action));
            handler.Handle(null, action);
            // The alerts still waiting for this network are withdrawn, and the next one is not shown.
            Assert.Equal(2, cancelled);
            _engine.Alert("r4", network);
            Assert.Equal(2, triggers.Count);
        }

        [Fact]
        public async Task ASmartScanFindsTheProductFirewallOff_AndTheFixTurnsItOn()
        {
            _engine.Active = false;
            var scanner = _container.ResolveMany<IIssueScannerResolver>().Single();
            Assert.Equal(new[] { IssueType.DalrotiaFirewallDisabled }, scanner.SupportedIssueTypes);
            var scanned = new TaskCompletionSource<ScanFinishedEventArgs>();
            scanner.ScanFinished += (s, e) => scanned.TrySetResult(e);
            var resolved = new TaskCompletionSource<ResolveFinishedEventArgs>();
            scanner.ResolveFinished += (s, e) => resolved.TrySetResult(e);

            scanner.StartScan(1, CancellationToken.None, ScanContext.Background);
            var finding = Assert.Single((await scanned.Task).Findings);
            Assert.Equal((IssueType.DalrotiaFirewallDisabled, 1ul), (finding.IssueType, finding.Value));

            scanner.StartResolve(1, Enumerable.Empty<IIssueDetail>());
            Assert.Single((await resolved.Task).ResolvedItems);
            Assert.True(_engine.Active);
            Assert.True(_settings.Read(SettingsSections.FIREWALL, "IsFirewallEnabled", false));
        }

        /// <summary>
        /// The engine's firewall as its API shows it: app and intruder rules kept here, settings, inspect
        /// answers recorded, alerts raised by the test.
        /// </summary>
        private sealed class Engine : IFirewallApi, IFirewallConfiguratorApi
        {
            private int _nextId = 100;

            public event EventHandler<ProtectionStatus> StatusChanged;
            public event EventHandler<FirewallAlert> AppInspected;
            public event EventHandler<IpAlert> IpAlert;
            public event EventHandler ConfigurationChanged;
            public event EventHandler IdsChanged;

            public List<FirewallRule> Rules { get; } = new List<FirewallRule>();
            public List<IpRule> IpRules { get; } = new List<IpRule>();
            public List<(int, SdkRuleAction, bool)> Answers { get; } = new List<(int, SdkRuleAction, bool)>();
            public bool Active { get; set; } = true;
            public bool EngineEnabled { get; private set; }
            public bool AutoAllowTrustedApps { get; private set; }
            public bool AutoBlockIntruders { get; set; } = true;

            public void Inspect(FirewallAlert alert) => AppInspected?.Invoke(this, alert);

            public void Alert(string ruleId, Guid network) => IpAlert?.Invoke(this, new IpAlert
            {
                RuleId = ruleId, RemoteAddr = "203.0.113.9", Time = DateTime.Now.ToString("O"),
                Details = new JObject
                {
                    ["remoteAddr"] = "203.0.113.9", ["time"] = DateTime.Now, ["incidentType"] = 0, ["networkId"] = network.ToString("B"),
                    ["networkName"] = "Cafe", ["ports"] = new JArray(new JObject { ["localPort"] = 445 })
                }.ToString()
            });

            public Result<bool, EpSdkError> IsActive() => Active;
            public Result<bool, EpSdkError> Start() => Active = true;
            public Result<bool, EpSdkError> Stop() => !(Active = false);
            public Result<FirewallRuntimeInfo, EpSdkError> GetRuntimeInfo() => new FirewallRuntimeInfo { IsRunning = Active, InspectorEnabled = Active };
            public Result<bool, EpSdkError> EnableEngineAsTrusted() => EngineEnabled = true;
            public Result<bool, EpSdkError> DisableEngineAsTrusted() => !(EngineEnabled = false);
            public Result<string, EpSdkError> GetConnectionName() => "Cafe";
            public Result<bool, EpSdkError> GetAutoAllowTrustedApps() => AutoAllowTrustedApps;
            public Result<bool, EpSdkError> SetAutoAllowTrustedApps(bool state) => (AutoAllowTrustedApps = state) || true;
            public Result<bool, EpSdkError> GetAutoBlockIntruders() => AutoBlockIntruders;
            public Result<bool, EpSdkError> SetAutoBlockIntruders(bool state) => (AutoBlockIntruders = state) || true;
            public Result<List<FirewallRule>, EpSdkError> GetRules() => Rules.ToList();
            public Result<List<IpRule>, EpSdkError> IdsGetRules() => IpRules.ToList();
            public Result<string, EpSdkError> IdsGetRuleDetails(string ruleId) => "{}";
            public Result<string, EpSdkError> GetRuleDetails(string ruleId) => "{}";

            public Result<bool, EpSdkError> IdsAddRule(IpRule rule)
            {
                IpRules.RemoveAll(r => r.RuleId == rule.RuleId);
                rule.RuleId = rule.RuleId ?? $"{(char)('a' + IpRules.Count)}";
                IpRules.Add(rule);
                return true;
            }

            public Result<bool, EpSdkError> IdsRemoveRules(List<string> ruleIds) => IpRules.RemoveAll(r => ruleIds.Contains(r.RuleId)) > 0;
            public Result<bool, EpSdkError> IdsClearRules() { IpRules.Clear(); return true; }
            public Result<bool, EpSdkError> IdsValidateRemoteAddress(string remoteAddress) => System.Net.IPAddress.TryParse(remoteAddress, out _);

            public Result<bool, EpSdkError> AddRule(FirewallRule rule)
            {
                rule.RuleId = (_nextId++).ToString();
                Rules.Add(rule);
                return true;
            }

            public Result<bool, EpSdkError> UpdateRule(FirewallRule rule)
            {
                Rules[Rules.FindIndex(r => r.RuleId == rule.RuleId)] = rule;
                return true;
            }

            public Result<bool, EpSdkError> RemoveRule(string ruleId) => Rules.RemoveAll(r => r.RuleId == ruleId) > 0;
            public Result<bool, EpSdkError> ClearRules() { Rules.Clear(); return true; }

            public Result<bool, EpSdkError> ApplyInspectAnswer(InspectAnswer answer)
            {
                Answers.Add((answer.InspectId, answer.Action, false));
                return true;
            }

            public Result<bool, EpSdkError> ApplyInspectAnswerAsTrusted(InspectAnswer answer)
            {
                Answers.Add((answer.InspectId, answer.Action, true));
                return true;
            }
        }
    }
}
