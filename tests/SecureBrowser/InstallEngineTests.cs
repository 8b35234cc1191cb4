using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Installer;
using Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Installer;
using Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Services;
using Moq;
using Xunit;

namespace Spotlight.Tests.SecureBrowser
{
    // The service side of the secure browser: the installer it runs, the install engine's states and
    // where the browser is offered.
    public class InstallEngineTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        [Fact]
        public void Installer_RunsASilentSetupFromTheRunSource_InAFolderOfTheActiveUser()
        {
            var impersonate = new Mock<IImpersonate>();
            impersonate.Setup(i => i.GetActiveSessionId()).Returns(Maybe.Some(3u));
            impersonate.Setup(i => i.ImpersonateAsUser(3u, It.IsAny<Action<Microsoft.Win32.SafeHandles.SafeAccessTokenHandle>>()))
                .Callback<uint, Action<Microsoft.Win32.SafeHandles.SafeAccessTokenHandle>>((id, action) => action(null));
            var userMode = new Mock<IUserModeHelperBackend>();
            userMode.SetupProperty(u => u.SessionId);
            userMode.Setup(u => u.ExpandEnvironmentVariables(It.IsAny<string>())).Returns((string p) => p.Replace("%temp%", "TEMP3"));
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.CreateDirectory(It.IsAny<string>())).Returns(true);
            var downloader = new Mock<IDownloadingInstaller>();
            InstallationInfo info = null;
            downloader.Setup(d => d.DownloadAndInstallAsync(It.IsAny<InstallationInfo>())).Callback<InstallationInfo>(i => info = i)
                .ReturnsAsync(InstallationResult.Success);
            var installer = new SecureBrowserInstaller(downloader.Object, impersonate.Object, userMode.Object, fileSystem.Object);

            var result = installer.InstallAsync(new ProgressHandler(p => { }), true, RunSource.UI, CancellationToken.None).Result;
            installer.InstallAsync(new ProgressHandler(p => { }), false, RunSource.NcpInstallOffer, CancellationToken.None).Wait();

            Assert.Equal(InstallationResult.Success, result);
            Assert.Equal(3, userMode.Object.SessionId);
            Assert.StartsWith(@"TEMP3\", info.DownloadFolder);
            Assert.Equal("/s /run_source=dalrotia_update", info.InstallerCommandLineParameters);
            downloader.Verify(d => d.DownloadAndInstallAsync(It.Is<InstallationInfo>(i => i.InstallerCommandLineParameters == "/s /run_source=dalrotia_ui /make-default")));
            Assert.Equal(new[] { InstallationResult.Success, InstallationResult.SuccessRestartRequired, InstallationResult.SuccessRestartRequired, InstallationResult.Error },
                new[] { 0, 1, 2, 5 }.Select(info.ParseExitCode).ToArray());
        }

        [Fact]
        public void Installer_WithNoUserSession_FailsWithoutDownloading()
        {
            var downloader = new Mock<IDownloadingInstaller>();
            var installer = new SecureBrowserInstaller(downloader.Object, new Mock<IImpersonate>().Object,
                new Mock<IUserModeHelperBackend>().Object, new Mock<IFileSystemBackend>().Object);

            var result = installer.InstallAsync(new ProgressHandler(p => { }), false, RunSource.UI, CancellationToken.None).Result;

            Assert.Equal(InstallationResult.GenericError, result);
            downloader.Verify(d => d.DownloadAndInstallAsync(It.IsAny<InstallationInfo>()), Times.Never);
        }

        [Fact]
        public void Engine_RunsOneInstallAtATime_EndsProgressBeforeTheOutcome_AndAnInstalledBrowserIsNotReinstalled()
        {
            var installer = new Installer();
            var engine = new SecureBrowserInstallEngine(installer, new TaskRunner());
            var events = new List<string>();
            var ended = new ManualResetEventSlim();
            engine.ProgressChanged += (s, p) => events.Add($"{p.Step} {p.Value}");
            engine.StatusChanged += (s, status) =>
            {
                events.Add(status.ToString());
                if (status != InstallationStatus.Installing)
                    ended.Set();
            };

            engine.Start(false, RunSource.UI);
            Assert.Throws<InvalidOperationException>(() => engine.Start(false, RunSource.UI));
            Assert.True(installer.Called.Wait(Timeout));
            installer.Progress.ApplyValue(40);
            installer.Outcome.SetResult(InstallationResult.Success);

            // The outcome is announced on the installing thread once the status has changed.
            Assert.True(ended.Wait(Timeout));
            Assert.Equal(new[] { "Installing", "Downloading 40", "Completed 100", InstallationStatus.Success.ToString() }, events);
            Assert.Throws<InvalidOperationException>(() => engine.Start(false, RunSource.UI));
        }

        [Fact]
        public void Engine_AfterAFailureOrACancellation_InstallsAgain()
        {
            var installer = new Installer();
            var runs = new List<Task>();
            var taskRunner = new Mock<ITaskRunner>();
            taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Func<Task>>())).Callback<Func<Task>>(run => runs.Add(Task.Run(run)));
            var engine = new SecureBrowserInstallEngine(installer, taskRunner.Object);

            // A run ends after it has reported its status; the next one starts once it has ended.
            engine.Start(false, RunSource.UI);
            installer.Outcome.SetException(new Exception("setup crashed"));
            Assert.True(runs[0].Wait(Timeout));
            Assert.Equal(InstallationStatus.Error, engine.Status);

            installer.Outcome = new TaskCompletionSource<InstallationResult>();
            engine.Start(false, RunSource.UI);
            installer.Outcome.SetCanceled();
            Assert.True(runs[1].Wait(Timeout));
            Assert.Equal(InstallationStatus.NotInstalled, engine.Status);
        }

        [Fact]
        public void Engine_RestartedWhileTheFailureIsAnnounced_RunsTheNewInstall()
        {
            var installer = new Installer();
            var runs = new Queue<Func<Task>>();
            var taskRunner = new Mock<ITaskRunner>();
            taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Func<Task>>())).Callback<Func<Task>>(runs.Enqueue);
            var engine = new SecureBrowserInstallEngine(installer, taskRunner.Object);
            // A retry starts as soon as the failure is announced, before the failed run has ended.
            engine.StatusChanged += (s, status) =>
            {
                if (status == InstallationStatus.Error)
                    engine.Start(false, RunSource.UI);
            };

            engine.Start(false, RunSource.UI);
            var failedRun = runs.Dequeue()();
            installer.Outcome.SetException(new Exception("setup crashed"));
            Assert.True(failedRun.Wait(Timeout));

            installer.Outcome = new TaskCompletionSource<InstallationResult>();
            var retry = runs.Dequeue()();
            installer.Outcome.SetResult(InstallationResult.Success);
            Assert.True(retry.Wait(Timeout));
            Assert.Equal(InstallationStatus.Success, engine.Status);
        }

        [Fact]
        public void Browser_IsOfferedFromWindows10_OutsideFrance()
        {
            var environment = new Mock<IEnvironment>();
            var country = new UpdatableObservableProperty<Maybe<ICountryInfo>>(Maybe<ICountryInfo>.None);
            var countryInfo = new Mock<ICountryInfoProvider>();
            countryInfo.Setup(c => c.CurrentCountryInfoFeed).Returns(country);
            var service = new SecureBrowserService(environment.Object, countryInfo.Object, new Mock<IInstalledBrowsers>().Object, new Mock<IFileSystemBackend>().Object);
            var offered = new List<bool>();

            foreach (var (version, region) in new[] { ("10.0.19045", "DE"), ("6.1.7601", "DE"), ("10.0.22631", "FR") })
            {
                environment.Setup(e => e.OsVersion).Returns(new OperatingSystem(PlatformID.Win32NT, new Version(version)));
                var info = new Mock<ICountryInfo>();
                info.Setup(i => i.Region).Returns(new System.Globalization.RegionInfo(region));
                country.Update(Maybe.Some(info.Object));
                offered.Add(service.IsFeatureAvailable());
            }

            Assert.Equal(new[] { true, false, false }, offered);
        }

        private sealed class Installer : ISecureBrowserInstaller
        {
            public ProgressHandler Progress { get; private set; }

            public ManualResetEventSlim Called { get; } = new ManualResetEventSlim();

            public TaskCompletionSource<InstallationResult> Outcome { get; set; } = new TaskCompletionSource<InstallationResult>();

            public Task<InstallationResult> InstallAsync(ProgressHandler progressHandler, bool setAsDefaultBrowser, RunSource runSource, CancellationToken ct)
            {
                Progress = progressHandler;
                Called.Set();
                return Outcome.Task;
            }
        }
    }
}
