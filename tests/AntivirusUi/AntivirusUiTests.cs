using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status;
using DryIoc;
using Microsoft.Win32;
using Moq;
using Xunit;

namespace Spotlight.Tests.AntivirusUi
{
    // The antivirus plug-in of the main window: its tiles, the status page on the protection status
    // the service reports, the scan list on the scan queue, the installation pages on the installer
    // status and the web protection domain list on the settings service.
    public class AntivirusUiTests : IDisposable
    {
        private readonly Mock<Dalrotia.Spotlight.UI.Resources.ITranslationManager> _translation = new Mock<Dalrotia.Spotlight.UI.Resources.ITranslationManager>();
        private readonly ITelemetryServiceClient _telemetry = new Mock<ITelemetryServiceClient>().Object;
        private readonly IProduct _product = new Mock<IProduct>().Object;

        public AntivirusUiTests()
        {
            _translation.Setup(t => t.CurrentLanguage).Returns(new CultureInfo("en-US"));
            _translation.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            _translation.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            var container = new Container();
            container.RegisterInstance<IUiThreadDispatcher>(new InlineDispatcher());
            container.RegisterInstance<ITranslator>(_translation.Object);
            container.RegisterInstance(_telemetry);
            ViewModel.InitViewModel(container);
        }

        // The view models' container is static: the tests of other parts build view models without one.
        public void Dispose() => ViewModel.InitViewModel(null);

        [Fact]
        public void Tiles_OnlyTheInstallTileWithoutAntivirus_BuiltInPagesOrTheExternalAntivirusOtherwise()
        {
            var feature = new Mock<IAntivirusFeature>();
            var featureSet = new Mock<IReadOnlyProductFeatureSet>();
            var navigation = new Mock<INavigationCommandFactory>();
            var statusPage = new Mock<ICommand>().Object;
            navigation.Setup(n => n.Create<StatusViewModel>()).Returns(statusPage);
            var acp = new Mock<IAcpClient>();
            var builder = new Mock<IFactory<IOpenExternalAvCommandBuilder>>();
            builder.Setup(b => b.Create()).Returns(() => new OpenExternalAvCommandBuilder(acp.Object));
            var install = new Mock<IInstallAntivirusCommand>().Object;
            var installFactory = new Mock<IFactory<IInstallAntivirusCommand>>();
            installFactory.Setup(f => f.Create()).Returns(install);
            var factory = new AntivirusTilesFactory(feature.Object, featureSet.Object, navigation.Object, builder.Object, installFactory.Object);

            feature.Setup(f => f.IsAvailable).Returns(false);
            var tiles = factory.CreateTiles().ToList();
            Assert.Equal(new[] { "InstallAntivirus" }, tiles.Select(t => t.Name));
            Assert.Same(install, tiles[0].Command);
            Assert.Equal(TileKind.Default, tiles[0].Kind);

            feature.Setup(f => f.IsAvailable).Returns(true);
            featureSet.Setup(f => f.Contains("IntegratedAntivirusStatus")).Returns(true);
            tiles = factory.CreateTiles().ToList();
            Assert.Equal(new[] { "ExternalAvScan", "AntivirusStatus", "AntivirusQuarantine" }, tiles.Select(t => t.Name));
            Assert.Same(statusPage, tiles[1].Command);
            Assert.All(tiles, t => Assert.Equal(TileKind.Installed, t.Kind));

            // Without the built-in scanner the scan tile asks the external antivirus to run its
            // full scan job.
            tiles[0].Command.Execute(null);
            acp.Verify(a => a.Post(It.Is<Request>(r => r.Path == "/scheduler-jobs"), It.IsAny<Action<Response>>()));
        }

        [Fact]
        public void StatusOverview_ShowsTheProtectionStatus_AndHandsAStatusWithIssuesBackToBeFixed()
        {
            var client = new Mock<IProtectionStatusServiceClient>();
            var overview = new StatusOverviewViewModel(_telemetry, _translation.Object, _product, client.Object);

            client.Setup(c => c.GetProtectionStatus(It.Is<GetProtectionStatusArgs>(a => a.ForceRefresh)))
                  .Returns(new ProtectionStatusResponse { Response = EResponse.Success, AntivirusStatus = AntivirusOverallStatus.GuardDisabled });
            overview.OnShowView(null);
            Assert.True(overview.HasIssues);
            Assert.False(overview.IsProtected);
            overview.FixIssuesCommand.Execute(null);
            client.Verify(c => c.FixIssues(It.Is<FixIssuesArgs>(a => a.AntivirusOverallStatus == AntivirusOverallStatus.GuardDisabled)));

            // The fixed status arrives as a change event.
            client.Raise(c => c.ProtectionStatusChanged += null, null, new ProtectionStatusChangedEventArgs { Status = AntivirusOverallStatus.ComputerSecure });
            Assert.True(overview.IsProtected);
            Assert.False(overview.HasIssues);
            overview.FixIssuesCommand.Execute(null);
            client.Verify(c => c.FixIssues(It.IsAny<FixIssuesArgs>()), Times.Once);
        }

        [Fact]
        public void StatusOverview_AFailedStatusRequestLeavesTheStatusUnknown()
        {
            var client = new Mock<IProtectionStatusServiceClient>();
            client.Setup(c => c.GetProtectionStatus(It.IsAny<GetProtectionStatusArgs>()))
                  .Returns(new ProtectionStatusResponse { Response = EResponse.Error, AntivirusStatus = AntivirusOverallStatus.ComputerSecure });
            var overview = new StatusOverviewViewModel(_telemetry, _translation.Object, _product, client.Object);

            overview.OnShowView(null);

            Assert.False(overview.IsStatusKnown);
            Assert.False(overview.IsProtected);
            Assert.False(overview.HasIssues);
        }

        [Fact]
        public void ActiveScans_OneRowPerSession_InTheStateOfItsSession()
        {
            var queue = new Mock<IScanQueue>();
            queue.Setup(q => q.Changed).Returns(Observable.Never<Unit>());
            queue.Setup(q => q.ScanSessionsSnapshot).Returns(new IScanSessionState[]
            {
                Running("r").Object,
                Session<IQueuedScan>("q1").Object,
                Session<IQueuedScan>("q2").Object,
                Finished("rebooting", new ScanFinishedDto { Infected = 1, IsRebootNeeded = true }),
                Finished("clean", new ScanFinishedDto()),
                Finished("infected", new ScanFinishedDto { Infected = 2 }),
                Session<IFailedScan>("failed").Object
            });
            var updater = new Mock<IAntivirusUpdaterServiceClient>();
            updater.Setup(u => u.GetUpdateStatus()).Returns(new AntivirusUpdateStatusResponse
            {
                Response = EResponse.Ok,
                UpdateStatus = new AntivirusUpdateStatus { IsUpdating = true }
            });

            var rows = ActiveScans(queue.Object, updater.Object, new Mock<IMessageBox>().Object).Items;

            Assert.Equal(new[]
            {
                typeof(InProgressViewModel), typeof(QueuedUpdateRunningViewModel), typeof(QueuedLaterViewModel),
                typeof(RestartRequiredViewModel), typeof(FinishedWithoutFindingsViewModel), typeof(FinishedWithFindingsViewModel),
                typeof(FailedViewModel)
            }, rows.Select(r => r.GetType()));
        }

        [Fact]
        public void ActiveScans_TheRunningScanStopsOnlyWhenTheCancelConfirmationAnswersOk()
        {
            var running = Running("r");
            var queue = new Mock<IScanQueue>();
            queue.Setup(q => q.Changed).Returns(Observable.Never<Unit>());
            queue.Setup(q => q.ScanSessionsSnapshot).Returns(new IScanSessionState[] { running.Object });
            var messageBox = new Mock<IMessageBox>();
            var answer = ModalDialogResult.No;
            messageBox.Setup(m => m.Show(It.IsAny<IViewModel>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<ModalDialogResultEventArgs>>()))
                      .Callback((IViewModel vm, string message, string content, Action<ModalDialogResultEventArgs> onClose) =>
                          onClose(new ModalDialogResultEventArgs(answer, null)));

            var row = (InProgressViewModel)ActiveScans(queue.Object, new Mock<IAntivirusUpdaterServiceClient>().Object, messageBox.Object).Items.Single();

            // The keep-scanning button of the dialog closes it with No, its cancel button with Ok.
            row.CancelCommand.Execute(null);
            running.Verify(r => r.Stop(), Times.Never);

            answer = ModalDialogResult.Ok;
            row.CancelCommand.Execute(null);
            running.Verify(r => r.Stop(), Times.Once);
        }

        [Fact]
        public void InstallWorkflow_ThePageFollowsTheInstallerStatus_AndARestartReopensTheSecurityTab()
        {
            var proxy = new Mock<IInstallProxyViewModel>();
            var installer = new Mock<IEndpointProtectionInstallerServiceClient>();
            var connection = new Mock<IInternetConnectionMonitor>();
            var registry = new Mock<IRegistry>();
            var tile = new Mock<IInstallationTileProgress>();
            installer.Setup(i => i.GetStatus()).Returns(new InstallationStatusResponse { Status = InstallationStatus.NotStarted });
            var workflow = new InstallWorkflow(proxy.Object, installer.Object, tile.Object, new InlineDispatcher(), connection.Object, registry.Object);

            workflow.Initialize();
            proxy.Verify(p => p.ShowIntroView());

            void Report(InstallationStatus status) =>
                installer.Raise(i => i.StatusChanged += null, null, new InstallationStatusChangedArgs { Status = status });

            connection.Setup(c => c.IsConnectedToInternet).Returns(Maybe<bool>.None);
            Report(InstallationStatus.DownloadFailed);
            proxy.Verify(p => p.ShowNoInternetConnectionView());
            connection.Setup(c => c.IsConnectedToInternet).Returns(true);
            Report(InstallationStatus.DownloadFailed);
            proxy.Verify(p => p.ShowErrorView());
            Report(InstallationStatus.SuccessWithUninstallError);
            proxy.Verify(p => p.ShowDoneView());
            registry.Verify(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<RegistryValueKind>(), It.IsAny<bool>()), Times.Never);

            Report(InstallationStatus.ReinstallationRequired);
            proxy.Verify(p => p.ShowRestartRequiredView());
            registry.Verify(r => r.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce", "ShowSpotlightSecurityTab",
                It.Is<object>(v => ((string)v).EndsWith(" /ShowSecurityTab")), RegistryValueKind.String, false));
            tile.Verify(t => t.Apply(InstallationStatus.ReinstallationRequired, It.IsAny<InstallationProgress?>()));
        }

        [Fact]
        public void InstallProgress_CancelHoldsTheInstallation_ThenCancelsOrResumesIt()
        {
            var workflow = new Mock<IInstallWorkflow>();
            var messageBox = new Mock<IMessageBox>();
            ModalDialogResult answer = ModalDialogResult.No;
            messageBox.Setup(m => m.Show(It.IsAny<IViewModel>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<ModalDialogResultEventArgs>>()))
                      .Callback((IViewModel vm, string message, string content, Action<ModalDialogResultEventArgs> onClose) =>
                          onClose(new ModalDialogResultEventArgs(answer, null)));
            // The dialog itself is a WPF view model; the message box stands in for what it answers.
            var page = new InstallProgressViewModel(_telemetry, _translation.Object, _product, null, workflow.Object, messageBox.Object, null);

            // An installation that can no longer be held is not offered for cancelling.
            page.CancelCommand.Execute(null);
            messageBox.Verify(m => m.Show(It.IsAny<IViewModel>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<ModalDialogResultEventArgs>>()), Times.Never);

            workflow.Setup(w => w.TryBlockInstallation()).Returns(true);
            page.CancelCommand.Execute(null);
            workflow.Verify(w => w.UnblockInstallation(), Times.Once);
            workflow.Verify(w => w.Cancel(), Times.Never);

            answer = ModalDialogResult.Yes;
            page.CancelCommand.Execute(null);
            workflow.Verify(w => w.Cancel(), Times.Once);
            workflow.Verify(w => w.UnblockInstallation(), Times.Once);
        }

        [Fact]
        public void DomainsList_AddsTheHostOfTheInput_AndMovesADomainAlreadyInTheOtherList()
        {
            var trusted = new FakeList("trusted.example.org");
            var blocked = new FakeList();
            var elevated = new Mock<IWebProtectionElevatedSettingsDomainLists>();
            elevated.Setup(e => e.ModifyDeniedDomain(It.IsAny<string>())).Returns(new DefaultResponse(EResponse.Success));
            var list = new DomainsListViewModel(trusted, blocked, elevated.Object, new InlineDispatcher(), new WebProtectionPredefinedDomain());

            list.UserInput = "https://Shop.Example.COM/basket?id=1";
            Assert.True(list.IsInputValid);
            ((ICommand)list.AddBlockedDomainCommand).Execute(null);
            Assert.Equal(new[] { "shop.example.com" }, blocked.Items);
            Assert.Equal(string.Empty, list.UserInput);

            list.UserInput = "*.ads.example.com";
            Assert.True(list.IsInputValid);
            list.UserInput = "not a domain";
            Assert.False(list.IsInputValid);

            list.UserInput = "trusted.example.org";
            ((ICommand)list.AddBlockedDomainCommand).Execute(null);
            elevated.Verify(e => e.ModifyDeniedDomain("trusted.example.org"));
            Assert.Contains(list.Domains, d => d.URL == "trusted.example.org" && d.Status == DomainStatus.Blocked);
            Assert.DoesNotContain(list.Domains, d => d.URL == "trusted.example.org" && d.Status == DomainStatus.Trusted);
        }

        private ActiveScansViewModel ActiveScans(IScanQueue queue, IAntivirusUpdaterServiceClient updater, IMessageBox messageBox)
        {
            // The confirmation dialogs are WPF view models; the message box stands in for their answer.
            return new ActiveScansViewModel(new Mock<INavigationService>().Object, new Mock<IScannerProxyViewModel>().Object, _translation.Object,
                queue, updater, new Lazy<IMessageBox>(() => messageBox),
                new Lazy<ICancelRunningScanConfirmationViewModel>(() => new Mock<ICancelRunningScanConfirmationViewModel>().Object),
                new Lazy<ICancelQueuedScanConfirmationViewModel>(() => new Mock<ICancelQueuedScanConfirmationViewModel>().Object),
                _telemetry);
        }

        private static Mock<T> Session<T>(string id) where T : class, IScanSessionState
        {
            var session = new Mock<T>();
            session.Setup(s => s.Id).Returns(id);
            session.Setup(s => s.Args).Returns(new AntivirusScanArgs { Name = id });
            return session;
        }

        private static Mock<IRunningScan> Running(string id)
        {
            var running = Session<IRunningScan>(id);
            running.Setup(r => r.ProgressFeed).Returns(Observable.Never<ScanProgressDto>());
            return running;
        }

        private static IFinishedScan Finished(string id, ScanFinishedDto result)
        {
            var finished = Session<IFinishedScan>(id);
            finished.Setup(f => f.Result).Returns(result);
            return finished.Object;
        }

        private sealed class FakeList : ISettingsListFacade
        {
            public FakeList(params string[] items) => Items = items.ToList();

            public List<string> Items { get; }

            public event EventHandler SettingsChanged;

            public GetSettingResponse<List<string>> Get() =>
                new GetSettingResponse<List<string>> { Response = EResponse.Success, Value = Items.ToList() };

            public DefaultResponse Add(string domain)
            {
                Items.Add(domain);
                return new DefaultResponse(EResponse.Success);
            }

            public DefaultResponse Remove(string domain) => new DefaultResponse(Items.Remove(domain) ? EResponse.Success : EResponse.Error);
        }

        private sealed class InlineDispatcher : IUiThreadDispatcher
        {
            public void BeginInvoke(Action action) => action();
            public Task BeginInvoke(Action action, DispatcherPriority priority, params object[] args) => throw new NotSupportedException();
            public void Invoke(Action action) => action();
            public Maybe<TResult> Invoke<TResult>(Func<TResult> action) => throw new NotSupportedException();
            public Maybe<DispatcherOperation> InvokeAsync(Action action) => throw new NotSupportedException();
        }
    }
}
