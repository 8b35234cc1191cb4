using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using Dalrotia.Spotlight.Service.Core.Devices.Hardware;
using Dalrotia.Spotlight.Service.Core.Language;
using Dalrotia.Spotlight.Service.Core.Services.TradeCompliance;
using Microsoft.Win32;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    // The device as the service registers it with the backend: ids generated once and kept in the
    // registry, a record whose fixed part is gathered once while its details are read on each call.
    public class DeviceTests
    {
        private readonly Dictionary<string, object> _registryValues = new Dictionary<string, object>();
        private readonly Mock<IRegistry> _registry = new Mock<IRegistry>();

        public DeviceTests()
        {
            _registry.Setup(r => r.GetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<bool>()))
                     .Returns((string key, string name, object defaultValue, bool wow64) => _registryValues.TryGetValue($"{key}|{name}", out var value) ? value : defaultValue);
            _registry.Setup(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<RegistryValueKind>(), It.IsAny<bool>()))
                     .Returns((string key, string name, object value, RegistryValueKind kind, bool wow64) => { _registryValues[$"{key}|{name}"] = value; return true; });
            _registry.Setup(r => r.DeleteValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                     .Returns((string key, string name, bool wow64) => _registryValues.Remove($"{key}|{name}"));
        }

        [Fact]
        public void GeneratedIds_AreKeptInTheRegistry_AndNewOnlyAfterDelete()
        {
            var machineId = new GeneratedDeviceInfo(_registry.Object).GetMachineId();
            Assert.Matches("^[0-9a-f]{40}$", machineId);

            var restarted = new GeneratedDeviceInfo(_registry.Object);
            Assert.Equal(machineId, restarted.GetMachineId());
            Assert.NotEqual(machineId, restarted.GetTelemetryId());

            restarted.DeleteMachineId();
            Assert.NotEqual(machineId, restarted.GetMachineId());
        }

        [Fact]
        public void DeviceRecord_FixedPartGatheredOnce_DetailsReadOnEachCall()
        {
            var hardware = new Mock<IHardwareInfo>();
            hardware.Setup(h => h.DeviceType).Returns("Laptop");
            hardware.Setup(h => h.Motherboard.Manufacturer).Returns("Acme");
            var macAddresses = new List<PhysicalAddress> { PhysicalAddress.Parse("001122334455") };
            var macAddressProvider = new Mock<IMacAddressProvider>();
            macAddressProvider.Setup(p => p.GetMacAddresses()).Returns(() => macAddresses.ToList());
            var language = new Mock<ILanguage>();
            language.Setup(l => l.GetProductCulture()).Returns(new CultureInfo("de-DE"));
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.OsVersion).Returns(new OperatingSystem(PlatformID.Win32NT, new Version(10, 0, 19045)));
            var installedBrowsers = new Mock<IInstalledBrowsers>();
            installedBrowsers.Setup(b => b.GetEnumerator()).Returns(() => Enumerable.Empty<BrowserExecutable>().GetEnumerator());

            var countryInfo = new Mock<ICountryInfoProvider>();
            countryInfo.Setup(c => c.CurrentCountryInfoFeed).Returns(
                new UpdatableObservableProperty<Maybe<ICountryInfo>>(Maybe.Some<ICountryInfo>(new CountryInfo(false, new RegionInfo("AT")))));

            var others = new OthersDataFactory(hardware.Object, macAddressProvider.Object, Mock.Of<IUniversalCRuntimeDetector>(),
                Mock.Of<IActiveExperiment>(), Mock.Of<ISha2Encryption>(), Mock.Of<INcpStatus>(), installedBrowsers.Object, Mock.Of<IFileSystemBackend>());
            var factory = new DeviceFactory(hardware.Object,
                new DeviceInformation(new GeneratedDeviceInfo(_registry.Object), hardware.Object, language.Object),
                language.Object, Mock.Of<IWindowsInfo>(w => w.OsType == WindowsOsType.Workstation), environment.Object, others,
                Mock.Of<IDownloadSource>(d => d.Value == "web"), countryInfo.Object);

            var first = factory.Create();
            Assert.Equal(("laptop", "Acme", "10.0.19045", "workstation", "workstation"),
                (first.Type, first.Brand, first.OsVersion, first.OsType, first.Others.OsType));
            Assert.Equal(new[] { "001122334455" }, first.Others.MacAddresses);
            Assert.Equal(("de", "AT"), (first.AgentLanguage, first.Country));

            hardware.Setup(h => h.DeviceType).Returns("Desktop");
            macAddresses.Add(PhysicalAddress.Parse("66778899AABB"));
            first.Others.MacAddresses.Clear();

            var second = factory.Create();
            Assert.Equal("laptop", second.Type);
            Assert.Equal(first.HardwareId, second.HardwareId);
            Assert.Equal(new[] { "001122334455", "66778899AABB" }, second.Others.MacAddresses);
        }
    }
}
