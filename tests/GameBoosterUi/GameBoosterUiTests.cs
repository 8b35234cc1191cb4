using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.Tiles;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Moq;
using Xunit;

namespace Spotlight.Tests.GameBoosterUi
{
    // The game booster plug-in of the main window on what the game booster and settings services
    // report: its tile, the games page, one game's commands and the settings page lists.
    public class GameBoosterUiTests
    {
        private readonly Mock<IGameBoosterServiceClient> _service = new Mock<IGameBoosterServiceClient>();
        private readonly Mock<ITranslator> _translator = new Mock<ITranslator>();
        private readonly Mock<ITelemetryServiceClient> _telemetry = new Mock<ITelemetryServiceClient>();
        private readonly Mock<IOpenFileDialog> _fileDialog = new Mock<IOpenFileDialog>();

        public GameBoosterUiTests()
        {
            _translator.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            _service.Setup(s => s.GetGameList()).Returns(new GameBoosterGetGameListResponse
            {
                Response = EResponse.Ok,
                Games = new List<Game> { new Game(@"C:\Games\race.exe", "Race") { LastPlayed = new DateTime(2026, 5, 1) }, new Game(@"C:\Games\chess.exe", "Chess") }
            });
        }

        [Fact]
        public void Tile_OpensTheGameBooster_WhenTheServiceOffersIt_OtherwiseTheUpgradeOffer()
        {
            var navigation = new Mock<INavigationService>();
            var upsell = new Mock<IUpsellFlow>();
            var license = new Mock<ILicenseServiceClient>();
            license.Setup(l => l.LicenseChangedFeed).Returns(Observable.Never<Unit>());
            _service.Setup(s => s.IsFeatureAvailable()).Returns(new DefaultResponse<bool> { Data = false });
            var tile = new GameBoosterTile(navigation.Object, _service.Object, upsell.Object, license.Object, Scheduler.Immediate);

            tile.Command.Execute(null);
            upsell.Verify(u => u.RunAsync(UrlSource.CarouselTileGameBooster, null, null));
            navigation.Verify(n => n.NavigateTo<GameBoosterViewModel>(), Times.Never);

            _service.Setup(s => s.IsFeatureAvailable()).Returns(new DefaultResponse<bool> { Data = true });
            tile = new GameBoosterTile(navigation.Object, _service.Object, upsell.Object, license.Object, Scheduler.Immediate);
            tile.Command.Execute(null);
            navigation.Verify(n => n.NavigateTo<GameBoosterViewModel>());
        }

        [Fact]
        public void GamesPage_OpensOnTheHardwareVerdict_ListsTheGames_AndAddsAPickedExecutableOnce()
        {
            var proxy = new GameBoosterViewModel(_telemetry.Object, _translator.Object, null, null, new Mock<IProduct>().Object,
                new Mock<IPerformanceViewModel>().Object, _service.Object);
            _service.Setup(s => s.GetHardwareIncompatibilityReason()).Returns(new GameBoosterHardwareIncompatibleResponse { Reason = GameBoosterHardwareIncompatibleReason.TooFewCores });
            Assert.Equal(typeof(GameBoosterIncompatibleViewModel), proxy.DefaultViewModel);
            _service.Setup(s => s.GetHardwareIncompatibilityReason()).Returns(new GameBoosterHardwareIncompatibleResponse { Reason = GameBoosterHardwareIncompatibleReason.None });
            Assert.Equal(typeof(GameBoosterDashboardViewModel), proxy.DefaultViewModel);

            var games = new Mock<IGameViewModelFactory>();
            games.Setup(f => f.Create(It.IsAny<Game>())).Returns((Game game) => new GameViewModel(null, null, _service.Object, game, _telemetry.Object));
            var page = new GameBoosterDashboardViewModel(_telemetry.Object, _translator.Object, null, new Mock<IProduct>().Object,
                new Mock<INavigationService>().Object, null, _service.Object, games.Object, _fileDialog.Object);
            page.OnShowView(null);
            Assert.Equal(new[] { "Race", "Chess" }, page.Games.Select(g => g.Name));
            Assert.Equal(new[] { false, true }, page.Games.Select(g => g.IsNeverPlayed));

            PickFile(@"c:\games\RACE.exe");
            page.AddGameCommand.Execute(null);
            _service.Verify(s => s.AddGameToWhiteList(It.IsAny<GameBoosterAddGameArgs>()), Times.Never);

            PickFile(@"C:\Games\kart.exe");
            _service.Setup(s => s.AddGameToWhiteList(It.Is<GameBoosterAddGameArgs>(a => a.Path == @"C:\Games\kart.exe")))
                .Callback(() => _service.Setup(s => s.GetGameList()).Returns(new GameBoosterGetGameListResponse { Response = EResponse.Ok, Games = new List<Game> { new Game(@"C:\Games\kart.exe", "Kart") } }));
            page.AddGameCommand.Execute(null);
            Assert.True(page.Games.Single().IsJustAdded);
        }

        [Fact]
        public void Game_SwitchingItsOptimizationHandsTheGameToTheService_AndPlayStartsIt()
        {
            var starter = new Mock<IProcessStarter>();
            var runner = new Mock<ITaskRunner>();
            runner.Setup(r => r.StartOnThreadPoolThread(It.IsAny<Action>())).Callback((Action a) => a());
            var game = new GameViewModel(starter.Object, runner.Object, _service.Object, new Game(@"C:\Games\race.exe", "Race"), _telemetry.Object);

            game.ChangeOptimizationModeCommand.Execute(null);
            _service.Verify(s => s.EditGame(It.Is<GameBoosterEditGameArgs>(a => a.GameInfo.Path == @"C:\Games\race.exe" && !a.GameInfo.IsOptimizationEnabled)));
            _telemetry.Verify(t => t.GameBoosterOptimizationFlagChanged(It.Is<TelemetryGameBoosterOptimizationFlagChangedArgs>(a =>
                a.FlagType == GameOptimizationFlagType.specific_game && a.FlagState == GameOptimizationFlagState.off && a.Game == "Race")));

            game.PlayGameCommand.Execute(null);
            starter.Verify(s => s.StartAndForget(@"C:\Games\race.exe", string.Empty));
        }

        [Fact]
        public void Settings_ListsAddAndExcludeOnce_AllOptionsOffTurnTheFeatureOff_AndLeavingSaves()
        {
            var settingsService = new Mock<ISettingsServiceClient>();
            settingsService.Setup(s => s.GetSettingsCollection(It.IsAny<GetSettingsCollectionArgs>())).Returns(new GetSettingsCollectionResponse
            {
                Response = EResponse.Ok,
                Value = new[]
                {
                    new Setting("IsFeatureOn", true), new Setting("TamperBlacklist", new List<string> { @"C:\tools\a.exe" }),
                    new Setting("DetectionBlacklist", new List<string>()),
                    new Setting("BoostCpu", true) { GroupLocId = "OptimizationSettingsGroup" }, new Setting("BoostRam", true) { GroupLocId = "OptimizationSettingsGroup" }
                }
            });
            settingsService.Setup(s => s.SetSetting(It.IsAny<SetSettingArgs<object>>())).Returns(new DefaultResponse(EResponse.Ok));
            _service.Setup(s => s.GetBuiltInWhitelistedApps()).Returns(new GameBoosterGetBuiltInWhitelistedAppsResponse { Response = EResponse.Ok, Apps = new List<string> { @"C:\sys\b.exe" } });
            var settings = new GameBoosterSettingsViewModel(settingsService.Object, _service.Object, _fileDialog.Object, _telemetry.Object, _translator.Object);
            settings.OnShowView(null);

            Assert.Equal(new[] { (@"C:\tools\a.exe", true), (@"C:\sys\b.exe", false) }, settings.EditableTamperBlackList.Select(i => (i.Item, i.IsEditable)));
            PickFile(@"C:\tools\notes.txt");
            settings.AddAppToTamperList.Execute(null);
            PickFile(@"C:\tools\z.exe");
            settings.AddAppToTamperList.Execute(null);
            Assert.Equal(@"C:\tools\z.exe", settings.EditableTamperBlackList[0].Item);
            Assert.Equal(3, settings.EditableTamperBlackList.Count);

            // Excluding: the picker lists the played games, the confirmation adds the selected one.
            settings.LaunchExcludeGameWindow.Execute(null);
            Assert.True(settings.IsExcludeGamePopupOpen);
            settings.AddToExclusionListContext.PlayedGames.Single(g => g.GameInformation.Name == "Chess").IsSelected = true;
            settings.AddToExclusionListContext.AddCommand.Execute(null);
            Assert.True(settings.IsExcludeGameConfimrationPopup);
            settings.AddOrCancelContext.AddCommand.Execute(null);
            Assert.Equal(new[] { @"C:\Games\chess.exe" }, settings.EditableExclusionList.Select(i => i.Item));
            settings.LaunchExcludeGameWindow.Execute(null);
            Assert.Equal(new[] { "Race" }, settings.AddToExclusionListContext.PlayedGames.Select(g => g.GameInformation.Name));

            settings.OptimizationOptions.ForEach(o => o.CurrentValue = false);
            Assert.Equal(false, settings.IsFeatureOn.CurrentValue);

            settings.OnStartHidingView(null);
            settingsService.Verify(s => s.SetSettingsCollection(It.Is<SetSettingsCollectionArgs>(a =>
                a.SettingsProviderKey == "GameBooster" && a.Value.Any(v => v.Name == "DetectionBlacklist" && ((List<string>)v.Value).Contains(@"C:\Games\chess.exe")))));
        }

        [Fact]
        public void DashboardView_DeclaresTheLayoutsItsCodeBehindFindsByKey()
        {
            // Its code-behind switches the games list between these (FindResource throws on a missing
            // key); WPF does not run here, so the compiled XAML is read.
            var dashboard = Baml("UI.Plugin.GameBooster.dll", "src/views/gameboosterdashboard.baml");
            Assert.All(new[] { "GamesTileView", "TileViewContainerStyle", "GamesListView", "GamesListViewItemContainerStyle" },
                key => Assert.Contains(key, dashboard));
            Assert.Contains("PlainViewStyle", Baml("UI.Styles.dll", "fulllookandfeel.baml"));
        }

        private static string Baml(string assemblyFile, string name)
        {
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile));
            using (var resources = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                resources.GetResourceData(name, out _, out var data);
                return Encoding.UTF8.GetString(data);
            }
        }

        private void PickFile(string path)
        {
            _fileDialog.Setup(d => d.ShowDialog()).Returns(true);
            _fileDialog.Setup(d => d.FileName).Returns(path);
        }
    }
}
