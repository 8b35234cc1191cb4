using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Container;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile.RuleComponents;
using Microsoft.Win32;
using Moq;
using Xunit;

namespace Spotlight.Tests.PrivacyPal
{
    // The privacy profile on rules the test writes and a registry it fills: what the scan reports and
    // what applying a level changes.
    public class PrivacyProfileTests
    {
        private static readonly string DataCollection = Path.Combine("HKEY_LOCAL_MACHINE", @"SOFTWARE\Test\DataCollection");
        private static readonly string Ads = Path.Combine("HKEY_LOCAL_MACHINE", @"SOFTWARE\Test\Ads");

        private readonly Dictionary<string, object> _registryValues = new Dictionary<string, object>
        {
            [DataCollection + "|AllowTelemetry"] = 0,
            [DataCollection + "|MaxTelemetry"] = 1,
            [Ads + "|Enabled"] = 0
        };

        private readonly PrivacyMap _map;
        private readonly HostPrivacyProfileService _service;

        public PrivacyProfileTests()
        {
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.GetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<bool>()))
                .Returns((string key, string name, object defaultValue, bool wow64) => _registryValues.TryGetValue(key + "|" + name, out var v) ? v : defaultValue);
            registry.Setup(r => r.GetValueKind(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                .Returns((string key, string name, bool wow64) => _registryValues.ContainsKey(key + "|" + name) ? RegistryValueKind.DWord : RegistryValueKind.None);
            registry.Setup(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<RegistryValueKind>(), It.IsAny<bool>()))
                .Returns((string key, string name, object value, RegistryValueKind kind, bool wow64) => { _registryValues[key + "|" + name] = value; return true; });
            registry.Setup(r => r.ContainsValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                .Returns((string key, string name, bool wow64) => _registryValues.ContainsKey(key + "|" + name));
            registry.Setup(r => r.ReadInteger(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int>())).Returns((string k, string n, int d) => d);

            var container = new Mock<IContainerWrapper>();
            container.Setup(c => c.Resolve<RegistryTuningRuleComponent>())
                .Returns(() => new RegistryTuningRuleComponent(registry.Object, new Mock<IImpersonate>().Object));
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.OsVersion).Returns(new OperatingSystem(PlatformID.Win32NT, new Version(10, 0, 19045)));
            var loader = new Mock<IRulesLoader>();
            loader.Setup(l => l.LoadRules()).Returns(new List<string>
            {
                @"Telemetry;;1;HKLM;SOFTWARE\Test\DataCollection;AllowTelemetry;0x1;0x0;REG_DWORD;Y;Y;10.0+;;",
                @"Telemetry;;;HKLM;SOFTWARE\Test\DataCollection;MaxTelemetry;0x1;0x0;REG_DWORD;Y;Y;10.0+;;",
                @"Ads;;2;HKLM;SOFTWARE\Test\Ads;Enabled;0x1;0x0;REG_DWORD;Y;N;10.0+;;",
                @"Ads;;3;HKLM;SOFTWARE\Test\Ads;Same;0x1;0x1;REG_DWORD;Y;Y;;;",
                @"Ads;;4;HKLM;SOFTWARE\Test\Old;Value;0x1;0x0;REG_DWORD;Y;Y;6.1;;",
                @"Broken;;5;HKLM",
                ""
            });
            var storage = new Mock<IPrivacyProfileStorage>();
            storage.Setup(s => s.LoadProfile(It.IsAny<PrivacyLevel>())).Returns(() => new Dictionary<int, bool>());

            _map = new PrivacyMap(new RulesParser(new TuningRuleComponentFactory(container.Object), new VersionChecker(environment.Object)), loader.Object, storage.Object);
            _map.Initialize();
            _service = new HostPrivacyProfileService(null, registry.Object, _map, new Mock<IUserModeHelperBackend>().Object, new Mock<IConditionAwaiter>().Object);
        }

        [Fact]
        public void Rules_KeepOnlyThoseThatCanChangeSomethingOnThisSystem()
        {
            Assert.Equal(new[] { 1, 2 }, _map.Get().Select(r => r.Id).OrderBy(id => id));
            Assert.Equal(2, _map.Get("Telemetry").Single().Components.Count);
        }

        [Fact]
        public void Scan_ReportsTheRulesTheLevelWantsOn_ThatAreNotAllOnInTheSystem()
        {
            var response = _service.CompareCurrentLevel(new PrivacyProfileLevelArgs { Level = PrivacyLevel.Top });

            Assert.Equal(new[] { 1 }, response.Issues);
        }

        [Fact]
        public void Rules_GivenInDecimal_WriteTheNumbersTheyName()
        {
            var registry = new Mock<IRegistry>();
            var dword = new RegistryTuningRuleComponent(registry.Object, new Mock<IImpersonate>().Object);
            var qword = new RegistryTuningRuleComponent(registry.Object, new Mock<IImpersonate>().Object);

            dword.Initialize(@"Ads;;6;HKLM;SOFTWARE\Test\Ads;Level;1;100;REG_DWORD;Y;Y;10.0+;;".Split(';'));
            qword.Initialize(@"Ads;;7;HKLM;SOFTWARE\Test\Ads;Quota;5;250;REG_QWORD;Y;Y;10.0+;;".Split(';'));
            dword.TurnOn();
            dword.TurnOff();
            qword.TurnOn();

            registry.Verify(r => r.SetValue(Ads, "Level", 100, RegistryValueKind.DWord, It.IsAny<bool>()));
            registry.Verify(r => r.SetValue(Ads, "Level", 1, RegistryValueKind.DWord, It.IsAny<bool>()));
            registry.Verify(r => r.SetValue(Ads, "Quota", 250L, RegistryValueKind.QWord, It.IsAny<bool>()));
        }

        [Fact]
        public void Apply_TurnsTheLevelsRulesOn_AndRemembersTheLevel()
        {
            var finished = new ManualResetEventSlim();
            _service.ApplyFinished += (s, e) => finished.Set();

            _service.Apply(new PrivacyProfileApplyArgs { Level = PrivacyLevel.High, Mode = PrivacyProfileMode.Auto });

            Assert.True(finished.Wait(5000));
            Assert.Equal(0, _registryValues[DataCollection + "|MaxTelemetry"]);
            Assert.Empty(_service.CompareCurrentLevel(new PrivacyProfileLevelArgs { Level = PrivacyLevel.Top }).Issues);
            var status = _service.GetStatus(new PrivacyProfileStatusArgs { ReadStatus = true });
            Assert.Equal(PrivacyLevel.Top, status.Level);
            Assert.True(status.RestartNeeded);
        }
    }
}
