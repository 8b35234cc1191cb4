using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.UI.Application.Base;
using Microsoft.Win32;
using Moq;
using Xunit;

namespace Spotlight.Tests.AppBase
{
    public class WebBrowserComponentConfiguratorTests
    {
        private const string InternetSettings = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const string FeatureControl = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\";

        [Fact]
        public void Tls12_IsAddedToTheSecureProtocolsOnlyWhenMissing()
        {
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.GetValue(InternetSettings, "SecureProtocols", 0, false)).Returns(0xA0);
            var configurator = new WebBrowserComponentConfigurator(registry.Object);

            configurator.EnableTls12Support();
            registry.Verify(r => r.SetValue(InternetSettings, "SecureProtocols", 0xA0 | 0x800, RegistryValueKind.DWord, false), Times.Once);

            registry.Setup(r => r.GetValue(InternetSettings, "SecureProtocols", 0, false)).Returns(0xA0 | 0x800);
            configurator.EnableTls12Support();
            registry.Verify(r => r.SetValue(InternetSettings, "SecureProtocols", It.IsAny<object>(), RegistryValueKind.DWord, false), Times.Once);
        }

        [Fact]
        public void BrowserFeatures_AreSetForThisProgramOnly()
        {
            var registry = new Mock<IRegistry>();
            var configurator = new WebBrowserComponentConfigurator(registry.Object);

            configurator.UseLatestInternetExplorerEngine();
            configurator.EnableHighDpiSupport();

            var program = AppDomain.CurrentDomain.FriendlyName;
            registry.Verify(r => r.SetValue(FeatureControl + "FEATURE_BROWSER_EMULATION", program, 11001, RegistryValueKind.DWord, false));
            registry.Verify(r => r.SetValue(FeatureControl + "FEATURE_96DPI_PIXEL", program, 1, RegistryValueKind.DWord, false));
        }
    }
}
