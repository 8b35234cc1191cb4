using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.Service.Core.Installer;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    // A component download and install as the plug-ins run it: the downloaded file goes to the
    // signed installer, its exit code is read by the component's own rule, and a failed or
    // cancelled download never reaches the installer.
    public class InstallerTests
    {
        private readonly Mock<IFileDownloader> _downloader = new Mock<IFileDownloader>();
        private readonly Mock<IProcessStarter> _processStarter = new Mock<IProcessStarter>();
        private readonly List<InstallationProgress> _progress = new List<InstallationProgress>();
        private readonly DownloadingInstaller _installer;

        public InstallerTests()
        {
            var eventTracker = new Mock<IEventTracker>().Object;
            _installer = new DownloadingInstaller(eventTracker, _downloader.Object,
                new InstallerRunner(eventTracker, _processStarter.Object, () => new Mock<IFakeProgress>().Object));
        }

        [Fact]
        public async Task DownloadedFile_IsInstalled_AndItsExitCodeReadByTheComponentRule()
        {
            _downloader.Setup(d => d.DownloadFileAsync(It.IsAny<Uri>(), @"C:\Temp", It.IsAny<CancellationToken>(), It.IsAny<Action<int>>()))
                       .Callback((Uri u, string f, CancellationToken c, Action<int> progress) => progress(40))
                       .ReturnsAsync(@"C:\Temp\setup.exe");
            _processStarter.Setup(p => p.StartSigned(@"C:\Temp\setup.exe", "/silent", false))
                           .Returns(Result<int, ProcessStartResult>.Success(3010));

            var result = await _installer.DownloadAndInstallAsync(Info(code => code == 3010 ? InstallationResult.SuccessRestartRequired : InstallationResult.Error));

            Assert.Equal(InstallationResult.SuccessRestartRequired, result);
            Assert.Equal(new[] { new InstallationProgress(30, InstallationProgressStep.Downloading), new InstallationProgress(30, InstallationProgressStep.Installing) },
                _progress);
        }

        [Fact]
        public async Task FailedOrCancelledDownload_AndUnsignedInstaller_EndWithoutSuccess()
        {
            _downloader.SetupSequence(d => d.DownloadFileAsync(It.IsAny<Uri>(), It.IsAny<string>(), It.IsAny<CancellationToken>(), It.IsAny<Action<int>>()))
                       .ThrowsAsync(new WebException("404"))
                       .ThrowsAsync(new OperationCanceledException())
                       .ReturnsAsync(@"C:\Temp\setup.exe");
            _processStarter.Setup(p => p.StartSigned(It.IsAny<string>(), It.IsAny<string>(), false))
                           .Returns(Result<int, ProcessStartResult>.Error(ProcessStartResult.InvalidSignature));

            Assert.Equal(InstallationResult.DownloadFailed, await _installer.DownloadAndInstallAsync(Info(code => InstallationResult.Success)));
            Assert.Equal(InstallationResult.Cancelled, await _installer.DownloadAndInstallAsync(Info(code => InstallationResult.Success)));
            _processStarter.Verify(p => p.StartSigned(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()), Times.Never);

            Assert.Equal(InstallationResult.Error, await _installer.DownloadAndInstallAsync(Info(code => InstallationResult.Success)));
        }

        private InstallationInfo Info(Func<int, InstallationResult> parseExitCode) =>
            new InstallationInfo("component", new Uri("https://downloads.example/setup.exe"), "/silent", parseExitCode,
                new ProgressHandler(_progress.Add), CancellationToken.None, InstallationReason.User, false, false, @"C:\Temp");
    }
}
