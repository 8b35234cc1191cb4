using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using Moq;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    // The Endpoint Protection SDK as the uninstall list shows it: ours in the company's folder, a third
    // party's elsewhere; the firewall where the SDK brings its tools, trusted apps from the 2025 SDKs.
    public class EndpointProtectionInfoTests
    {
        [Fact]
        public void The_sdk_in_the_company_folder_is_ours_its_firewall_comes_with_its_tools_and_trusted_apps_with_2025()
        {
            var folder = Path.Combine(Path.GetTempPath(), "epi-" + Guid.NewGuid().ToString("N"), "Dalrotia", "Endpoint Protection SDK");
            Directory.CreateDirectory(folder);
            try
            {
                var version = "1.0.2412.5";
                var uninstall = new Mock<IUninstallInfo>();
                uninstall.Setup(u => u.Exists(It.IsAny<UninstallKeyDetectionInfo>())).Returns(true);
                uninstall.Setup(u => u.GetInstallDirectory(It.IsAny<UninstallKeyDetectionInfo>())).Returns(() => Maybe.Some(folder));
                uninstall.Setup(u => u.GetAppVersion(It.IsAny<UninstallKeyDetectionInfo>())).Returns(() => Maybe.Some(version));
                var info = new EndpointProtectionInfo(uninstall.Object);

                Assert.True(info.IsProtectionSdkInstalled);
                Assert.False(info.IsThirdPartyProtectionSdkInstalled);
                Assert.False(info.IsFirewallSupported);

                File.WriteAllText(Path.Combine(folder, "firewall.tools.exe"), string.Empty);
                Assert.True(info.IsFirewallSupported);
                Assert.False(info.IsChangingAutoAllowTrustedAppsSupported);
                version = "1.0.2501.3";
                Assert.True(info.IsChangingAutoAllowTrustedAppsSupported);
                Assert.Equal(new Version(1, 0, 2501, 3), info.Version.ValueOrDefault());

                uninstall.Setup(u => u.GetInstallDirectory(It.IsAny<UninstallKeyDetectionInfo>())).Returns(Maybe.Some(Path.Combine(Path.GetTempPath(), "Other", "Endpoint Protection SDK")));
                Assert.True(info.IsThirdPartyProtectionSdkInstalled);
                Assert.False(info.IsProtectionSdkInstalled);
                Assert.False(info.IsFirewallSupported);

                uninstall.Setup(u => u.Exists(It.IsAny<UninstallKeyDetectionInfo>())).Returns(false);
                uninstall.Setup(u => u.GetInstallDirectory(It.IsAny<UninstallKeyDetectionInfo>())).Returns(Maybe<string>.None);
                Assert.False(info.IsProtectionSdkInstalled);
                Assert.Equal(string.Empty, info.InstallPath);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(folder)), true);
            }
        }
    }
}
