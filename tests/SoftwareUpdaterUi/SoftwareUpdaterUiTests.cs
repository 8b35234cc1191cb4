using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles;
using Dalrotia.Spotlight.UI.Resources;
using Moq;
using Xunit;

namespace Spotlight.Tests.SoftwareUpdaterUi
{
    // The software updater plug-in of the main window: the workflow state of each app as the
    // updater service moves it, the status banner over the apps, the tiles, and the driver updater's scan page.
    public class SoftwareUpdaterUiTests
    {
        private readonly Mock<IProductUpdater> _updater = new Mock<IProductUpdater>();
        private readonly Mock<ITranslationManager> _translation = new Mock<ITranslationManager>();
        private readonly ICommand _rescan = new Mock<ICommand>().Object;
        private readonly ICommand _restart = new Mock<ICommand>().Object;
        private readonly ICommand _showApps = new Mock<ICommand>().Object;
        private readonly ICommand _cancel = new Mock<ICommand>().Object;

        public SoftwareUpdaterUiTests()
        {
            _translation.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            _translation.Setup(t => t.TranslatePlural(It.IsAny<string>(), It.IsAny<long>())).Returns((string key, long count) => $"{key} {count}");
            _translation.Setup(t => t.TranslateFormat(It.IsAny<string>(), It.IsAny<object[]>())).Returns((string key, object[] args) => $"{key} {args[0]}");
        }

        private static IAppViewModel App(AppWorkflowState initial, bool outdated = false, bool updating = false, bool restart = false, bool updatedNow = false)
        {
            var app = new Mock<IAppViewModel>();
            app.Setup(a => a.InitialState).Returns(initial);
            app.Setup(a => a.IsOutdated).Returns(outdated);
            app.Setup(a => a.IsUpToDate).Returns(!outdated && !updating);
            app.Setup(a => a.IsUpdating).Returns(updating);
            app.Setup(a => a.IsRestartRequired).Returns(restart);
            app.Setup(a => a.IsUpdatedInCurrentSession).Returns(updatedNow);
            return app.Object;
        }

        private StatusBannerViewModel Banner(params IAppViewModel[] apps) =>
            new StatusBannerViewModelFactory(_translation.Object).Create(new AppViewModelCollection(apps), AppsFilterMode.ShowOutdated, _rescan, _restart, _showApps, _cancel);

        [Fact]
        public void AppState_MovesAsTheUpdaterReports_AndOnlyWhereItsStateAllows()
        {
            var app = new ProductIdentifier("app");
            var manualUpdate = new Uri("https://vendor.test/update");
            var telemetry = new Mock<ITelemetryServiceClient>();
            IStateViewModel state = new StateViewModelFactory(_updater.Object, telemetry.Object).Create(AppWorkflowState.Outdated, app, manualUpdate);

            state = state.ApplyTransition(AppWorkflowState.Queued);
            Assert.Equal(AppWorkflowState.Queued, state.Value);
            state = state.ApplyTransition(AppWorkflowState.Updating);
            Assert.Same(state, state.ApplyTransition(AppWorkflowState.Updating));
            state = state.ApplyTransition(AppWorkflowState.Failed);
            Assert.Equal(AppWorkflowState.Failed, state.Value);

            // A failed update is retried for the same app, from its state.
            ((FailedStateViewModel)state).RetryCommand.Execute(null);
            _updater.Verify(u => u.StartUpdateSingleAsync(app, manualUpdate));

            state = state.ApplyTransition(AppWorkflowState.Updating).ApplyTransition(AppWorkflowState.UpToDate);
            Assert.Equal(AppWorkflowState.UpToDate, state.Value);
            Assert.Same(state, state.ApplyTransition(AppWorkflowState.Outdated));
            Assert.Equal(AppWorkflowState.RestartRequired, state.ApplyTransition(AppWorkflowState.RestartRequired).Value);

            var excluded = new StateViewModelFactory(_updater.Object, telemetry.Object).Create(AppWorkflowState.Excluded, app, null);
            Assert.Same(excluded, excluded.ApplyTransition(AppWorkflowState.Outdated));
        }

        [Fact]
        public void Banner_ShowsTheWeightiestAppState()
        {
            var outdated = Banner(App(AppWorkflowState.Outdated, outdated: true), App(AppWorkflowState.UpToDate));
            Assert.Equal(StatusBarStyle.Warning, outdated.Style);
            Assert.Equal("SWUScanResultOverviewOutdatedTitleMany 1", outdated.Title);
            Assert.Same(_rescan, outdated.ButtonCommand);
            Assert.Same(_showApps, outdated.LinkButtonCommand);
            Assert.Equal("SWUScanResultOverviewShowAllAction", outdated.LinkButtonText);

            var restart = Banner(App(AppWorkflowState.Outdated, outdated: true), App(AppWorkflowState.Outdated, restart: true));
            Assert.Equal(StatusBarStyle.ActionNeeded, restart.Style);
            Assert.Same(_restart, restart.ButtonCommand);

            var updated = Banner(App(AppWorkflowState.Outdated, updatedNow: true), App(AppWorkflowState.UpToDate));
            Assert.Equal((StatusBarStyle.Success, "SWUScanResultOverviewAllUpToDateTitle"), (updated.Style, updated.Title));

            // Nothing was outdated at the scan: no link to switch the list.
            var upToDate = Banner(App(AppWorkflowState.UpToDate));
            Assert.Equal(StatusBarStyle.Success, upToDate.Style);
            Assert.Null(upToDate.LinkButtonCommand);
        }

        [Fact]
        public void Banner_WhileUpdating_OffersCancelOnlyForMoreThanOneApp()
        {
            var one = Banner(App(AppWorkflowState.Outdated, updating: true), App(AppWorkflowState.Outdated, restart: true));
            Assert.Equal(StatusBarStyle.InProgress, one.Style);
            Assert.Null(one.ButtonCommand);
            Assert.Null(one.LinkButtonCommand);

            var two = Banner(App(AppWorkflowState.Outdated, updating: true), App(AppWorkflowState.Outdated, updating: true));
            Assert.Same(_cancel, two.ButtonCommand);
        }

        [Fact]
        public void Tiles_OpenTheSoftwareUpdaterInItsCurrentState_AndTheDriverUpdater()
        {
            var navigation = new Mock<INavigationService>();
            var workflow = new Mock<ISoftwareUpdaterWorkflow>();
            var swuCommands = new Mock<IFactory<IOpenIntegratedSwuCommand>>();
            swuCommands.Setup(f => f.Create()).Returns(() => new OpenIntegratedSwuCommand(navigation.Object, workflow.Object));
            var drivers = new Mock<ICommand>().Object;
            var navigationCommands = new Mock<INavigationCommandFactory>();
            navigationCommands.Setup(n => n.Create<DriverUpdaterViewModel>()).Returns(drivers);

            var tiles = new TilesFactory(swuCommands.Object, navigationCommands.Object).CreateTiles().ToList();

            Assert.Equal(new[] { "SoftwareUpdater", "DriverUpdater" }, tiles.Select(t => t.Name));
            tiles[0].Command.Execute(null);
            navigation.Verify(n => n.NavigateTo<SoftwareUpdaterProxyViewModel>());
            workflow.Verify(w => w.ShowCurrentState());
            Assert.Same(drivers, tiles[1].Command);
        }

        [Fact]
        public void IntroPage_ShowsAutoUpdateOn_WhenTheServiceHasItOn()
        {
            var pipe = new Mock<IClientCommunicationService>();
            pipe.Setup(p => p.SendCommand<SoftwareUpdaterAutoUpdateStateResponse>(typeof(ISoftwareUpdaterServiceHost), "", "GetAutoUpdateState", It.IsAny<DefaultArgs>()))
                .Returns(new SoftwareUpdaterAutoUpdateStateResponse { State = new AutoUpdateState { IsEnabled = true } });
            pipe.Setup(p => p.SendCommand<SoftwareUpdaterLastUpdateAttemptResponse>(typeof(ISoftwareUpdaterServiceHost), "", "GetLastUpdateAttempt", It.IsAny<DefaultArgs>()))
                .Returns(new SoftwareUpdaterLastUpdateAttemptResponse());
            _translation.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            var client = new SoftwareUpdaterServiceClient(pipe.Object);
            var intro = new SoftwareUpdaterIntroViewModel(new Mock<ITelemetryServiceClient>().Object, _translation.Object, null, null,
                new ProductUpdater(client, null, null, null, null), null, new SoftwareUpdaterSettingsModel(client), null, null, new Mock<IProduct>().Object);

            // The tool's first show puts the intro up with no state from the workflow, then shows it.
            intro.IsAutoUpdateEnabled = false;
            intro.OnViewIsShown();

            Assert.True(intro.IsAutoUpdateEnabled);
        }

        [Fact]
        public async Task DriverScan_AfterAFailedScanBackAtTheIntro_TheNextScanStarts()
        {
            // The pipe to the service refuses each scan, which the workflow answers with no drivers (as the service answers a failed scan).
            var pipe = new Mock<IClientCommunicationService>();
            pipe.Setup(p => p.SendCommand<DefaultResponse>(typeof(IDriverUpdaterServiceBase), "", "Scan", It.IsAny<DefaultArgs>()))
                .Returns(new DefaultResponse { Response = EResponse.XException });
            _translation.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            var proxy = new Mock<IDriverUpdaterProxyViewModel>();
            var page = new DriverUpdaterScanProgressViewModel(new Mock<ITelemetryServiceClient>().Object, _translation.Object, null, proxy.Object,
                new DriverUpdaterWorkflow(new DriverUpdaterServiceClient(pipe.Object)), new MultiStepFakeProgress(new Mock<IPeriodicTimer>().Object, new Clock()),
                null, new Mock<IProduct>().Object);
            var finished = new SemaphoreSlim(0);
            page.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(page.Progress) && page.Progress == 100)
                {
                    finished.Release();
                }
            };

            // The page as the driver updater shows it for the intro's Scan (OnShowView, which sets up the bar's WPF tile, left out).
            page.OnViewIsShown();
            Assert.True(await finished.WaitAsync(TimeSpan.FromSeconds(30)), "the failed scan left the page's progress unfinished");
            proxy.Verify(p => p.ShowIntroView());
            page.OnViewIsShown();

            pipe.Verify(p => p.SendCommand<DefaultResponse>(typeof(IDriverUpdaterServiceBase), "", "Scan", It.IsAny<DefaultArgs>()), Times.Exactly(2));
        }
    }
}
