using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Messaging;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.QuickAction;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIoc;
using Moq;
using Xunit;

namespace Spotlight.Tests.PrivacyPalUi
{
    // The privacy plug-in of the main window: its tiles, the companion app, the profile pages on the
    // level the privacy service reports, and the shredder pages on what the shredder service does.
    public class PrivacyPalUiTests : IDisposable
    {
        private readonly Mock<ITranslationManager> _translation = new Mock<ITranslationManager>();
        private readonly Mock<IPrivacyProfileServiceClient> _profiles = new Mock<IPrivacyProfileServiceClient>();
        private readonly Mock<ISystemRestartService> _restart = new Mock<ISystemRestartService>();
        private readonly Mock<IMessageBox> _messageBox = new Mock<IMessageBox>();
        private readonly Mock<IFileShredderServiceClient> _shredder = new Mock<IFileShredderServiceClient>();
        private readonly IProduct _product = new Mock<IProduct>().Object;
        private readonly ITelemetryServiceClient _telemetry = new Mock<ITelemetryServiceClient>().Object;
        private readonly PrivacyProfileSelectorViewModel _selector;
        private readonly PrivacyProfileIntroViewModel _intro;
        private readonly Container _container = new Container();

        public PrivacyPalUiTests()
        {
            _translation.Setup(t => t.CurrentLanguage).Returns(new CultureInfo("de-DE"));
            _translation.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            _translation.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            _selector = new PrivacyProfileSelectorViewModel(_telemetry, _translation.Object, _profiles.Object, _restart.Object, null, _product);
            _intro = new PrivacyProfileIntroViewModel(_telemetry, _translation.Object, _profiles.Object, _restart.Object, null, null, _product);
            _container.RegisterInstance<IUiThreadDispatcher>(new InlineDispatcher());
            _container.RegisterInstance(_selector);
            _container.RegisterInstance(_intro);
            _container.RegisterInstance(_messageBox.Object);
            ViewModel.InitViewModel(_container);
        }

        // The view models' container is static: the tests of other parts build view models without one.
        public void Dispose() => ViewModel.InitViewModel(null);

        [Fact]
        public void Tiles_TheCompanionAppStartsWithItsPage_UnlessTheFeatureIsBuiltIn()
        {
            var app = new Mock<IPrivacyPalApp>();
            var features = new Mock<IReadOnlyProductFeatureSet>();
            var navigation = new Mock<INavigationCommandFactory>();
            var builtInShredder = new Mock<ICommand>().Object;
            navigation.Setup(n => n.Create<FileShredderViewModel>()).Returns(builtInShredder);
            var started = new List<string>();
            var commands = new Mock<IFactory<IPrivacyPalApp, string, IPrivacyPalCommand>>();
            commands.Setup(f => f.Create(app.Object, It.IsAny<string>())).Returns((IPrivacyPalApp a, string args) => { started.Add(args); return new Mock<IPrivacyPalCommand>().Object; });
            var factory = new PrivacyPalTilesFactory(app.Object, features.Object, _translation.Object, navigation.Object, commands.Object);

            Assert.Empty(factory.CreateTiles());

            app.Setup(a => a.IsInstalled).Returns(true);
            Assert.Equal(new[] { "CookieCleaner", "FileShredder", "WindowsPrivacySettings" }, factory.CreateTiles().Select(t => t.Name));
            Assert.Equal(new[] { "-DigitalTraces -lang=de-DE", "-FileShredder -lang=de-DE", "-PrivacyProfile -lang=de-DE" }, started);

            app.Setup(a => a.IsInstalled).Returns(false);
            features.Setup(f => f.Contains("IntegratedFileShredder")).Returns(true);
            var tiles = factory.CreateTiles().ToList();
            Assert.Equal("FileShredder", tiles.Single().Name);
            Assert.Same(builtInShredder, tiles[0].Command);
            Assert.All(tiles, t => Assert.Equal(TileKind.Installed, t.Kind));
        }

        [Fact]
        public void CompanionApp_IsFoundFromItsInstallLocation_AndAFailedStartIsShownAsAnError()
        {
            var registry = new Mock<IRegistryServiceBase>();
            registry.Setup(r => r.GetValue(It.Is<RegistryValueArgs>(a => a.Key == @"HKEY_LOCAL_MACHINE\SOFTWARE\Dalrotia\PrivacyPal" && a.ValueName == "InstallLocation")))
                .Returns(new RegistryGetValueResponse { ContainsValue = true, Data = "/nonexistent/PrivacyPal" });
            var fileSystem = new Mock<IFileSystemBackend>();
            var app = new PrivacyPalApp(registry.Object, _messageBox.Object, fileSystem.Object);

            Assert.Equal(System.IO.Path.Combine("/nonexistent/PrivacyPal", "Dalrotia.PrivacyPal.UI.Application.exe"), app.InstallPath);
            Assert.False(app.IsInstalled);
            fileSystem.Setup(f => f.FileExists(app.InstallPath)).Returns(true);
            Assert.True(app.IsInstalled);

            app.Start("-FileShredder");
            _messageBox.Verify(m => m.ShowError("The privacy application could not be started.", "Launch error"));
        }

        [Fact]
        public void QuickAction_IsOfferedWithThePrivacySettingsFeature_AndOpensThemThroughItsAppCommand()
        {
            var features = new Mock<IFeatureSet>();
            var dispatcher = new Mock<IAppCommandsDispatcher>();
            var runner = new Mock<ITaskRunner>();
            runner.Setup(r => r.StartOnThreadPoolThread(It.IsAny<Func<Task>>())).Callback((Func<Task> f) => f());
            var action = new ManagePrivacySettings(dispatcher.Object, features.Object, runner.Object);

            Assert.False(action.IsAvailable);
            features.Setup(f => f.IsAvailable(Feature.PrivacySettings)).Returns(true);
            Assert.True(action.IsAvailable);
            action.ExecuteCommand.Execute(null);
            dispatcher.Verify(d => d.DispatchAsync("ManagePrivacySettingsCommand", null));
        }

        [Fact]
        public void ProfileStatus_FollowsTheServiceState_AndItsBannerRestartsOrReappliesTheProfile()
        {
            var restartPending = new Mock<IPrivacyProfileServiceClient>();
            var status = CreateStatus(new PrivacyProfileGetCurrentLevelResponse { Mode = PrivacyProfileMode.Recommended });
            Assert.Equal(StatusBarStyle.Okay, status.StatusBarStyle);
            Assert.Null(status.BannerCommand);
            Assert.False(_intro.ShowRestartBanner);

            status = CreateStatus(new PrivacyProfileGetCurrentLevelResponse { Mode = PrivacyProfileMode.Recommended, RestartNeeded = true });
            Assert.Equal(StatusBarStyle.Error, status.StatusBarStyle);
            Assert.True(_intro.ShowRestartBanner);
            status.BannerCommand.Execute(null);
            _restart.Verify(r => r.Restart(), Times.Once);

            // Broken rules of the recommended profile are reapplied in place; a failed apply ends the busy state.
            status = CreateStatus(new PrivacyProfileGetCurrentLevelResponse { Mode = PrivacyProfileMode.Recommended, RestartNeeded = true, BrokenRulesCount = 2 });
            _profiles.Setup(p => p.Apply(It.IsAny<PrivacyProfileApplyArgs>())).Returns(new DefaultResponse { Response = EResponse.Failed });
            status.BannerCommand.Execute(null);
            _profiles.Verify(p => p.Apply(It.Is<PrivacyProfileApplyArgs>(a => a.Level == PrivacyLevel.Recommended && a.Mode == PrivacyProfileMode.Recommended)));
            _restart.Verify(r => r.Restart(), Times.Once);
            Assert.False(status.IsBusy);
            Assert.False(_selector.IsBusy);
        }

        [Fact]
        public void ProfileSimple_AnApplyFinishedDuringTheCallEndsTheBusyState_AndLeavingWithoutPromptKeepsTheDestination()
        {
            var navigation = new Mock<INavigationService>();
            var status = CreateStatus(new PrivacyProfileGetCurrentLevelResponse { Mode = PrivacyProfileMode.SpotlightUi });
            _container.RegisterInstance(status);
            _container.RegisterInstance(new PrivacyProfileViewModel(_telemetry, _translation.Object, null, _profiles.Object, null, _product, null));
            _container.RegisterInstance(new PrivacyProfileExpertViewModel(_telemetry, _translation.Object, _profiles.Object, navigation.Object, _messageBox.Object, _product));
            var simple = new PrivacyProfileSimpleViewModel(_telemetry, _translation.Object, _profiles.Object, _messageBox.Object, null, navigation.Object, _product);
            _profiles.Setup(p => p.Apply(It.IsAny<PrivacyProfileApplyArgs>())).Returns(new DefaultResponse { Response = EResponse.Sent })
                .Raises(p => p.ApplyFinished += null, _profiles.Object, new DefaultArgs());

            simple.ApplyCommand.Execute(null);
            Assert.False(status.IsBusy);

            // The recommended profile is active, so no save prompt is due: the user's destination stands.
            _profiles.Setup(p => p.GetCurrentLevel()).Returns(new PrivacyProfileGetCurrentLevelResponse { Mode = PrivacyProfileMode.Recommended });
            simple.OnShowView(null);
            simple.OnStartHidingView(new object());
            navigation.Verify(n => n.NavigateTo<PrivacyTilesViewModel>(), Times.Never);
            _messageBox.Verify(m => m.Show(It.IsAny<MessageBoxDialog>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<ModalDialogResultEventArgs>>()), Times.Never);
        }

        [Fact]
        public void ProfileSelector_OffersTheRestartOnlyWhileOneIsPending()
        {
            _profiles.Setup(p => p.GetCurrentLevel()).Returns(new PrivacyProfileGetCurrentLevelResponse());
            _selector.OnShowView(null);
            Assert.Null(_selector.StatusBarCommand);

            _selector.IsRestartNeeded = true;
            _selector.StatusBarCommand.Execute(null);
            _restart.Verify(r => r.Restart(), Times.Once);
        }

        [Fact]
        public void ShredderSelection_AddsEachPathOnce_AndShredsOnlyAfterYes()
        {
            var files = new Mock<IOpenFileDialog>();
            files.Setup(f => f.ShowDialog()).Returns(true);
            files.Setup(f => f.FileNames).Returns(new[] { @"C:\a.txt", @"C:\b.txt", @"C:\a.txt" });
            var items = new Mock<IShredderItemFactory>();
            items.Setup(f => f.Create(It.IsAny<string>())).Returns((string path) => new ShredderItem(_translation.Object, path, null));
            var selection = new FileShredderSelectionViewModel(files.Object, new Mock<IFolderBrowserDialog>().Object, _shredder.Object, _telemetry, _translation.Object, items.Object, null, _product);
            selection.OnShowView(new FileShredderIntroViewModel(_telemetry, _translation.Object, null, null, _product));
            Action<ModalDialogResultEventArgs> answer = null;
            _messageBox.Setup(m => m.Show(MessageBoxDialog.YesNo, "FileShredderConfirmation", null, It.IsAny<Action<ModalDialogResultEventArgs>>()))
                .Callback((MessageBoxDialog d, string message, string content, Action<ModalDialogResultEventArgs> onClose) => answer = onClose);

            Assert.False(selection.ShredCommand.CanExecute(null));
            selection.AddFilesCommand.Execute(null);
            Assert.Equal(new[] { @"C:\a.txt", @"C:\b.txt" }, selection.Items.Select(i => i.Path));
            Assert.True(selection.HasItems);

            selection.ShredCommand.Execute(null);
            answer(new ModalDialogResultEventArgs(ModalDialogResult.No));
            _shredder.Verify(s => s.Shred(It.IsAny<FileShredderArgs>()), Times.Never);
            answer(new ModalDialogResultEventArgs(ModalDialogResult.Yes));
            _shredder.Verify(s => s.Shred(It.Is<FileShredderArgs>(a => a.FileNames.SequenceEqual(new[] { @"C:\a.txt", @"C:\b.txt" }) && a.DeletionMethod == ShredderMethod.Delete)));
        }

        [Fact]
        public void ShredderDone_ListsTheDeletedItemsFirst_ThenWhatRemainedWithItsReason()
        {
            var images = new Mock<Dalrotia.Spotlight.Core.Ui.Resources.IImagePathProvider>();
            images.Setup(i => i.GetImagePath(It.IsAny<string>())).Returns((string key) => key);
            var done = new FileShredderDoneViewModel(_telemetry, _translation.Object, null, null, _product, new ShredderItemFactory(images.Object, _translation.Object));

            Messenger.Default.Send(new FileShredderResultMessage
            {
                DeletedFilesAndFolders = new List<string> { @"C:\Temp\old.txt" },
                RemainingFilesAndFolders = new List<RemainingEntry> { new RemainingEntry { Path = @"C:\Temp\in use.docx", Reason = DeletionError.InUse } }
            });

            Assert.Equal(new[] { ("old.txt", true, "FileShredderDoneNoError"), ("in use.docx", false, "FileShredderDoneInUse") },
                done.Items.Select(i => (i.Name, i.Deleted, i.Error)));
            Assert.Equal(@"C:\Temp", done.Items[1].Location);
            Messenger.Default.Unregister(done);
        }

        private PrivacyProfileStatusViewModel CreateStatus(PrivacyProfileGetCurrentLevelResponse level)
        {
            _profiles.Setup(p => p.GetCurrentLevel()).Returns(level);
            var status = new PrivacyProfileStatusViewModel(_telemetry, _translation.Object, _profiles.Object, _messageBox.Object, _restart.Object, null,
                new Mock<INavigationService>().Object, _product, new Mock<ITaskRunner>().Object);
            status.OnShowView(null);
            return status;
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
