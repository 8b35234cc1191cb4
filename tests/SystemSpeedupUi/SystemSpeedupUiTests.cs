using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.QuickAction;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedupUi
{
    // The speedup plug-in of the main window: the performance tiles, built-in pages or the separate
    // speedup app as the product's features and the app's presence decide, and its dashboard actions.
    public class SystemSpeedupUiTests
    {
        private readonly Mock<IReadOnlyProductFeatureSet> _features = new Mock<IReadOnlyProductFeatureSet>();
        private readonly Mock<ISpeedupApp> _speedup = new Mock<ISpeedupApp>();
        private readonly Mock<INavigationCommandFactory> _navigation = new Mock<INavigationCommandFactory>();
        private readonly Mock<IDashboardTelemetry> _telemetry = new Mock<IDashboardTelemetry>();

        public SystemSpeedupUiTests()
        {
            _telemetry.Setup(t => t.ButtonClick(It.IsAny<string>())).Returns(new Mock<ITelemetryEvent>().Object);
        }

        private ITile[] Tiles() =>
            new TilesFactory(_features.Object, _speedup.Object, _navigation.Object, new SpeedupCommandFactory(_speedup.Object)).Create().ToArray();

        [Fact]
        public void Tiles_StartTheSpeedupApp_WhenNoToolIsBuiltIn()
        {
            Assert.Equal(new[] { "StartupOptimizer" }, Tiles().Select(t => t.Name));

            _speedup.Setup(s => s.IsInstalled).Returns(true);
            var tiles = Tiles();
            Assert.Equal(new[] { "Cleaner", "StartupOptimizer", "DuplicateFilesFinder", "BatterySaver" }, tiles.Select(t => t.Name));

            var culture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                tiles[0].Command.Execute(null);
                tiles[3].Command.Execute(null);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            _speedup.Verify(s => s.Start("-PowerCleaner -lang=de-DE"));
            _speedup.Verify(s => s.Start("-EnergyModes -lang=de-DE"));
        }

        [Fact]
        public void Tiles_OpenTheBuiltInTools_OfTheProductFeatures()
        {
            var optimizer = new Mock<ICommand>().Object;
            var duplicates = new Mock<ICommand>().Object;
            _navigation.Setup(n => n.Create<OptimizerViewModel>()).Returns(optimizer);
            _navigation.Setup(n => n.Create<DuplicateFileFinderViewModel>()).Returns(duplicates);
            _features.Setup(f => f.Contains("IntegratedJunkCleaner")).Returns(true);
            _features.Setup(f => f.Contains("IntegratedBootOptimizer")).Returns(true);
            _features.Setup(f => f.Contains("IntegratedDuplicateFileFinder")).Returns(true);

            var tiles = Tiles();

            Assert.Equal(new[] { "Cleaner", "AdvancedTools", "DuplicateFilesFinder" }, tiles.Select(t => t.Name));
            Assert.Same(optimizer, tiles[0].Command);
            Assert.Same(duplicates, tiles[2].Command);
        }

        [Fact]
        public void DashboardActions_ScanWithTheOptimizer_OrStartTheSpeedupApp()
        {
            var commands = new Mock<IAppCommandsDispatcher>();
            commands.Setup(c => c.DispatchAsync(It.IsAny<string>(), It.IsAny<string>())).Returns(Task.CompletedTask);
            var taskRunner = new Mock<ITaskRunner>();
            taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Func<Task>>())).Callback((Func<Task> action) => action());
            var featureSet = new Mock<IFeatureSet>();
            var optimize = new OptimizeDevice(commands.Object, featureSet.Object, taskRunner.Object);

            Assert.False(optimize.IsAvailable);
            featureSet.Setup(f => f.IsAvailable(Feature.Optimizer)).Returns(true);
            Assert.True(optimize.IsAvailable);
            optimize.ExecuteCommand.Execute(null);
            commands.Verify(c => c.DispatchAsync("StartOptimizerScanCommand", null));

            var speedupCommands = new SpeedupCommandFactory(_speedup.Object);
            new OpenDuplicateFinderQuickAction(speedupCommands, _telemetry.Object).Command.Execute(null);
            new OpenAdvancedToolsQuickAction(speedupCommands, _telemetry.Object).Command.Execute(null);
            _speedup.Verify(s => s.Start(It.Is<string>(argument => argument.StartsWith("-DuplicateFiles -lang="))));
            _speedup.Verify(s => s.Start(It.Is<string>(argument => argument.StartsWith("-BootOptimizer -lang="))));
            _telemetry.Verify(t => t.ButtonClick("OpenDuplicateFinderCommand"));
            _telemetry.Verify(t => t.ButtonClick("OpenAdvancedToolsCommand"));
        }
    }
}
