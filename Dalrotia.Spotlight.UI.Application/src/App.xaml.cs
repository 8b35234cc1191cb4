/*
 * Runs the desktop UI's lifetime from startup to exit. OnStartup builds the window and messaging
 * helpers and the application state feed. If another instance is running, it hands off to that
 * instance and exits. Otherwise it shows a splash window modally, and the window's Loaded event
 * starts Initialize. Initialize runs the base initialization off the UI thread, then either shows
 * the embargo page or registers the plugin assemblies in parallel and puts the main content into
 * the window. The main content's Loaded handler wires up Prism regions, modules, the default page
 * and command-line actions. OnExit waits for background work, sends a UI-close telemetry event and
 * disconnects the service clients.
 */
using Dalrotia.Functional.Logger;
using DryIoc;
using DryIoc.MefAttributedModel;
using Serilog;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Exceptions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Base;
using Dalrotia.Spotlight.UI.Application.CommandLineActions;
using Dalrotia.Spotlight.UI.Application.Tracking;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Lifetime;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Common.WinApi;
using Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TaskBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using Dalrotia.Spotlight.UI.Views;
using Dalrotia.Spotlight.UI.Views.Pages;
using Dalrotia.Spotlight.UI.Views.Splash;
using Prism.Regions;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Dalrotia.Spotlight.UI.Application.EmbargoDependencies;
using Dalrotia.Spotlight.UI.Application.Base.Prism;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Bridge;

namespace Dalrotia.Spotlight.UI.Application
{
    public partial class App : BaseApp
    {
        /// <summary>
        /// Because the check is a pre-increment with "&lt;", exceptions 1 to 49 of a burst are
        /// marked handled and the 50th is not.
        /// </summary>
        private const uint MaxUnhandledExceptionsCount = 50;
        /// <summary>
        /// A gap longer than this between two dispatcher exceptions resets the burst counter. For
        /// example, exceptions at 0 s and 10 s count as 1 and 2, while one at 45 s starts again at
        /// 1.
        /// </summary>
        private const int UnhandledExceptionCooldownPeriodSeconds = 30;
        /// <summary>
        /// Holds the Rx subscription for the hidden-app shutdown timer. It is assigned only when
        /// the app starts Hidden and is disposed in Dispose.
        /// </summary>
        private readonly SingleAssignmentDisposable _hiddenAppTimer = new SingleAssignmentDisposable();

        private IWinUserApi _winUserApi;
        private IWindowApiFacade _winApi;
        private IProcessAccess _processAccess;
        private WindowMessenger _messenger;
        private IEnvironment _environment;
        private ApplicationStateFeed _appState;

        private uint _dispatcherExceptionsCount = 0;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first dispatcher exception always passes the
        /// cooldown check and resets the counter.
        /// </summary>
        private DateTime _lastDispatcherExceptionDateTime;
        /// <summary>
        /// Stays null until CompleteDiContainerInitialization succeeds. Until then,
        /// OnDispatcherUnhandledException adds nothing to the base handling.
        /// </summary>
        private IExceptionService _exceptionService;

        /// <summary>
        /// Set by the window's Closing event and by OnExit. OnStartup reads it to skip ShowDialog
        /// when the window asked to close while it was being built.
        /// </summary>
        private bool _isClosingUi;

        protected override void OnStartup(StartupEventArgs e)
        {
            Profiler.Countdown("OnStartup");

            base.OnStartup(e);

            // Runs first so that the raised minimum worker count applies to the Task.Run calls and
            // the parallel assembly loading later in startup.
            UpdateThreadPoolSize();
            Profiler.Countdown("Updated ThreadPoolSize");

            // These helpers are created before the container exists because InitializeDiContainer
            // registers these same instances. They must be set before it runs.
            _winUserApi = new WinUserApi();
            _winApi = new WindowApiFacade(_winUserApi);
            _processAccess = new ProcessAccess();
            _messenger = new WindowMessenger(_winUserApi, _processAccess, _winApi);
            _environment = new EnvironmentWrapper();

            _appState = new ApplicationStateFeed(_environment);

            ActivateCommandHandler.Initialize(_messenger, _appState);

            // Start hidden app timer
            if (_appState.CurrentState == ApplicationState.Hidden)
            {
                // Each Hidden value is delayed by 20 minutes. It is then dropped if the current
                // state is no longer Hidden, which is how becoming visible cancels a pending
                // shutdown. ObserveOn uses the UI SynchronizationContext captured here, so
                // Shutdown runs on the dispatcher thread.
                _hiddenAppTimer.Disposable = _appState
                    .Where(x => x == ApplicationState.Hidden)
                    .Delay(TimeSpan.FromMinutes(20))
                    .Where(x => x == _appState.CurrentState)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(_ => Shutdown((int)ExitCode.TimerElapsed));
            }

            Profiler.Countdown("Initialize WinApi");

            // OnAnotherInstanceIsRunning ends the process with Environment.Exit, so none of the
            // code below runs for a second instance.
            if (IsOtherInstanceRunning())
            {
                OnAnotherInstanceIsRunning();
            }

            // CreateAppWindow also assigns MainWindow, which Initialize and ShowMainContent rely
            // on later.
            var appWindow = CreateAppWindow();

            appWindow.Closing += (s, ev) =>
            {
                _isClosingUi = true;
            };

            // Initialize runs only after the window is loaded, inside the message loop that
            // ShowDialog starts. Its exceptions surface through the async lambda on the
            // dispatcher.
            appWindow.Loaded += async (s, ev) =>
            {
                await Initialize();
            };

            Profiler.Countdown("Show App window...");

            // Show UI only if window didn't request Close during construction
            if (!_isClosingUi)
            {
                // ShowDialog blocks OnStartup until the window closes, so the rest of the UI
                // lifetime runs inside this modal loop.
                appWindow.ShowDialog();
            }
        }

        protected override async Task Initialize()
        {
            // Message receiving is bound to the main window's handle. Because Initialize runs from
            // the window's Loaded event, that window is already loaded.
            var appSourceHandle = new MainWindowHandleSource((Visual)MainWindow);

            _messenger.StartReceive(appSourceHandle);

            Profiler.Countdown("App window is shown");
            Profiler.End();

            // The await resumes on the UI thread, so CreateMainContent below builds its WPF
            // element on the dispatcher thread.
            await Task.Run(() => base.Initialize());

            Logger.Debug("Preparing main window");

            var content = CreateMainContent();

            // When the trade-compliance flag file exists, the content just created is never used.
            // The embargo page is shown and the full DI registration is skipped.
            if (IsNonCompliant)
            {
                ShowEmbargoPage();
                return;
            }

            // CompleteDiContainerInitialization logs its failures and returns instead of throwing.
            // ShowMainContent therefore still runs, and a missing registration there is logged and
            // rethrown.
            await Task.Run(() => CompleteDiContainerInitialization(InitializationCts.Token));

            ShowMainContent(content);
        }

        protected override void OnAnotherInstanceIsRunning()
        {
            Logger.Warning("There is already another instance running.");
            // Only a Normal-state instance brings the existing instance's window forward and
            // forwards its command line. A Hidden instance just exits with the same code.
            if (_appState.CurrentState == ApplicationState.Normal)
            {
                _winApi.SwitchToRunningInstance(TranslationManager.Instance.Translate("ProductName"));
                new CommandLineArgsRouter(_environment, _messenger).SendCommandLineToOtherInstance();
            }

            System.Environment.Exit((int)ExitCode.AnotherInstanceRunning);
        }

        /// <summary>
        /// The steps run in order, and any exception skips the remaining ones. base.OnExit still
        /// runs after the warning is logged.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                WaitForBackgroundTasks();

                _isClosingUi = true;

                SendCloseUiEvent();
                DisconnectFromHost();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to complete all OnExit steps");
            }

            base.OnExit(e);
        }

        protected override IContainer InitializeDiContainer()
        {
            Logger.Information("Initializing DI Container with basis assemblies...");
            // Auto concrete type resolution lets unregistered concrete classes be resolved. The
            // MEF attributed model enables RegisterExports. The last rule allows transient
            // disposable registrations such as INativeBridge.
            var container = new Container(Rules.Default
                .WithAutoConcreteTypeResolution()
                .WithMefAttributedModel()
                .WithoutThrowOnRegisteringDisposableTransient());

            // The static logger factory and translation manager receive the container before any
            // other registration.
            LoggerFactory.Container = container;
            TranslationManager.Container = container;

            // One object is registered under several interfaces here: the translation manager
            // twice, the messenger as receiver and sender, and the state feed under both state
            // interfaces. Every consumer therefore shares the same instance.
            container.RegisterInstance(typeof(ITranslationManager), TranslationManager.Instance);
            container.RegisterInstance(typeof(ITranslator), TranslationManager.Instance);
            container.RegisterInstance(typeof(IWindowApiFacade), _winApi);
            container.RegisterInstance(typeof(IWinUserApi), _winUserApi);
            container.RegisterInstance(typeof(IProcessAccess), _processAccess);
            container.RegisterInstance(typeof(IWindowMessageReceiver), _messenger);
            container.RegisterInstance(typeof(IWindowMessageSender), _messenger);
            container.RegisterInstance(typeof(IApplicationStateFeed), _appState);
            container.RegisterInstance(typeof(IApplicationState), _appState);

            string[] BasisAssemblies =
            {
                "ProductLabel.dll",
                ProductDefinitions.MainUiFileName,
                "Common.Utils.dll",
                "Common.Communication.dll",
                "Common.Telemetry.dll",
                "UI.Common.dll"
            };
            // Each basis assembly is loaded by path from the application base directory. A missing
            // file makes Assembly.LoadFrom throw, and that exception leaves this method.
            container.RegisterExports(BasisAssemblies.Select(a => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a))));

            container.Register<MainContentView>();
            container.Register<ICommandLineArgsHandler, CommandLineArgsHandler>();
            container.Register<IColorSchemeSelector, ColorSchemeSelector>();

            container.Register<IModuleProvider, ModuleProvider>();

            // With transient reuse, every resolve of INativeBridge creates a new NativeBridge.
            container.Register<INativeBridge, NativeBridge>(Reuse.Transient);

            Logger.Information("Basis assemblies DI registration completed!");

            return container;
        }

        protected override void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            base.OnDispatcherUnhandledException(sender, e);

            // Before the container is complete, only the base handling applies. The burst counter
            // is not touched.
            if (_exceptionService != null)
            {
                _exceptionService.HandleException(e.Exception);

                // an overall counter to prevent loop of exceptions
                if (DateTime.Now - _lastDispatcherExceptionDateTime > TimeSpan.FromSeconds(UnhandledExceptionCooldownPeriodSeconds))
                {
                    _dispatcherExceptionsCount = 0;
                }

                _lastDispatcherExceptionDateTime = DateTime.Now;

                // At the 50th exception within a burst, e.Handled keeps whatever value the base
                // handler gave it, and a fatal message is logged.
                if (++_dispatcherExceptionsCount < MaxUnhandledExceptionsCount)
                {
                    e.Handled = true;
                }
                else
                {
                    Logger.Fatal("Too many dispatcher unhandled exceptions, exiting");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The null-conditional operator covers a Dispose that happens before OnStartup has
            // assigned _appState.
            _hiddenAppTimer.Dispose();
            _appState?.Dispose();
            base.Dispose(disposing);
        }

        private Window CreateAppWindow()
        {
            // The window starts with the splash screen as its content. ShowMainContent or
            // ShowEmbargoPage replaces it later.
            var appWindow = new AppWindow(_appState, _winApi)
            {
                Content = new SplashScreenView
                {
                    DataContext = new SplashScreenViewModel()
                }
            };

            MainWindow = appWindow;

            return appWindow;
        }

        private MainContentView CreateMainContent()
        {
            var content = new MainContentView();
            // The handler does the region and module setup once the main content is actually in
            // the window.
            content.Loaded += OnMainContentLoaded;
            return content;
        }

        private void ShowMainContent(FrameworkElement mainContent)
        {
            try
            {
                // Open the main window when data initialization has been completed.
                var registry = DiContainer.Resolve<IMainMenuCategoriesRegistry>();

                // The category's relative order of 1000 places it after the known categories. Its
                // default page, like the Status page, is registered as a factory that resolves the
                // view model only when it is needed.
                var smallBusinessCategory = DiContainer.Resolve<ICategoryBuilder>()
                    .WithName("Mobile")
                    .WithRelativeOrder(1000)   // place rightmost in MainMenu
                    .Secondary()
                    .Build();

                // Categories and default pages are registered before MainContentViewModel is
                // resolved, so the view model is built with the full menu in place.
                registry.Add(KnownCategories.Status);
                registry.Add(KnownCategories.Security);
                registry.Add(KnownCategories.Privacy);
                registry.Add(KnownCategories.Performance);
                registry.Add(smallBusinessCategory);

                var defaultPagesCategoryRegistry = DiContainer.Resolve<ICategoryDefaultPageRegistry>();

                defaultPagesCategoryRegistry.Register(KnownCategories.Status, () => DiContainer.Resolve<ISmartScanDashboard>());

                defaultPagesCategoryRegistry.Register(smallBusinessCategory, () => DiContainer.Resolve<DesktopToMobileTabViewModel>());


                var mainViewModel = DiContainer.Resolve<MainContentViewModel>();

                mainContent.DataContext = mainViewModel;
                // When there is no main window, the view model is attached but the content is
                // never shown.
                if (MainWindow == null)
                {
                    return;
                }

                MainWindow.Content = mainContent;
                MainWindow.ResizeMode = ResizeMode.CanResize;

                // Register taskbar items to the new main window
                DiContainer.Resolve<Window, ITaskBarController>(MainWindow).RegisterMessageHandlers();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "ShowMainContent failed");
                throw;
            }
        }

        /// <summary>
        /// This handler is async void, so failures are caught and logged here rather than reaching
        /// the caller.
        /// </summary>
        private async void OnMainContentLoaded(object sender, RoutedEventArgs args)
        {
            if (!(sender is MainContentView mainContentView))
            {
                return;
            }

            // Loaded can fire again whenever the view re-enters the visual tree. Unsubscribing
            // makes the setup run only once.
            mainContentView.Loaded -= OnMainContentLoaded;

            try
            {
                DiContainer.Resolve<IStartupTracker>().SendAppOpenEvent();

                base.OnWindowLoaded();

                // The region manager must be attached before UpdateRegions. Modules are
                // initialized after the regions exist, and the default page is selected last.
                RegionManager.SetRegionManager(mainContentView, DiContainer.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();

                Bootstrapper.InitializeModules();

                // Select the default page in the module manager after Regions were loaded
                var mainViewModel = (MainContentViewModel) mainContentView.DataContext;
                mainViewModel.ShowDefaultPage();

                // An instance started with the logon argument is switched to visible here, after
                // the UI is set up.
                if (IsStartedAtLogon())
                {
                    _appState.SetToVisible();
                }

                await ProcessCommandLineArguments();

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Window.OnLoaded initialization failed");
            }
        }

        /// <summary>
        /// Matches only an exact "/" followed by the argument name among the raw process arguments.
        /// </summary>
        private bool IsStartedAtLogon() => System.Environment.GetCommandLineArgs().Contains($"/{CommandLineArg.shownAtLogon}");

        private async Task ProcessCommandLineArguments()
        {
            var args = DiContainer.Resolve<ICommandLineArgsHandler>();

            try
            {
                // Failures in command-line actions are logged and do not interrupt startup.
                await args.ProcessCommandLineActions();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception during command line processing");
            }
        }

        private void WaitForBackgroundTasks()
        {
            // wait for background tasks to start and complete
            var tasksCompletedInTime = DiContainer.Resolve<IApplicationBackground>().CompleteBackgroundTasks().Wait(10000);
            if (!tasksCompletedInTime)
            {
                Logger.Error("Unable to complete background tasks in 10 seconds");
            }
        }

        private void SendCloseUiEvent()
        {
            // No close telemetry is sent in the Hidden state. It is also skipped when resolving
            // the navigation service fails or there is no current view key.
            if (_appState.CurrentState == ApplicationState.Hidden)
            {
                // ignore - UI is invisible (including splash screen) while the app is minimized to the tray at logon, 
                // see if condition in method OnStartup
                return;
            }

            INavigationService navigationService;
            try
            {
                navigationService = DiContainer.Resolve<INavigationService>();
            }
            catch
            {
                return; // DI or NavigationService isn't initialized (for example when there isn't enough space)
            }

            var currentViewName = navigationService?.CurrentViewKey;

            if (currentViewName == null)
            {
                return;
            }

            var telemetryServiceClient = DiContainer.Resolve<ITelemetryServiceClient>();
            telemetryServiceClient.CloseUi(new global::Dalrotia.Spotlight.Common.Interface.Arguments.TelemetryUiCloseArgs
                                           {
                                               ViewKey = currentViewName
                                           });
        }

        private void DisconnectFromHost()
        {
            Logger.Information("Disconnecting from services host");

            // Every registered ClientBaseService is disconnected before the shared connection
            // client is disposed.
            var clientServices = DiContainer.ResolveMany<ClientBaseService>();
            foreach (var clientService in clientServices)
            {
                clientService.Disconnect();
            }

            DiContainer.Resolve<IConnectionServiceClient>().Dispose();
        }

        private void CompleteDiContainerInitialization(CancellationToken cancellationToken)
        {
            Logger.Information("Completing DI assembly registration...");

            string[] ViewModelAssemblies =
            {
                "Dalrotia.Common.Utils.dll",
                "Dalrotia.Common.Crypto.dll",
                "Dalrotia.Common.JWT.dll",
                "Dalrotia.Common.ZipArchive.dll",
                "UI.Resources.dll",
                "UI.ViewModels.dll",
                "UI.Views.dll",

                "Backends.dll",

                "UI.Plugin.Dashboard.dll",
                "UI.Plugin.Vpn.dll",
                "UI.Plugin.Antivirus.dll",
                "UI.Plugin.GameBooster.dll",
                "UI.Plugin.BrowserSafety.dll",
                "UI.Plugin.PasswordManager.dll",
                "UI.Plugin.SecureBrowser.dll",
                "UI.Plugin.SoftwareUpdater.dll",
                "UI.Plugin.SystemSpeedup.dll",
                "UI.Plugin.PrivacyPal.dll",
                "UI.Plugin.Firewall.dll",
                "UI.Plugin.Inbox.dll",
                "Plugin.Firewall.Common.dll",

                // Oxygen libraries
                "Dalrotia.Oxygen.Common.dll",
                "Dalrotia.Oxygen.JSInterpreter.dll",
                "Dalrotia.Oxygen.MtsClient.dll",
                "Dalrotia.Oxygen.Ncp.dll",
                "Dalrotia.Oxygen.StatReporter.dll"
            };

            try
            {
                try
                {
                    // Assemblies are loaded and their exports registered concurrently on the
                    // shared container. WithCancellation stops the query when InitializationCts is
                    // cancelled.
                    ViewModelAssemblies.AsParallel()
                        .WithCancellation(cancellationToken)
                        .Select(a => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a)))
                        .ForAll((assembly) => DiContainer.RegisterExports(new[] {assembly}));
                }
                catch (AggregateException e)
                {
                    Logger.Debug(e, "Aggregate exception during container initialization");

                    if (e.InnerException != null)
                    {
                        // Only the first inner exception is rethrown, so the typed catch clauses
                        // below can classify it. If there is no inner exception, execution
                        // continues past the catch.
                        throw e.InnerException;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (ContainerException ex) when (ex.Error == Error.ContainerIsDisposed || DiContainer.IsDisposed ||
                                                InitializationCts.IsCancellationRequested)
            {
                Logger.Debug("Container initialization cancelled");
                return;
            }
            catch (ContainerException ex) when (ex.TryGetDetails(DiContainer) is string exDetails &&
                                                !string.IsNullOrEmpty(exDetails))
            {
                Logger.Error(ex, "Failed to complete container initialization: {Details}", exDetails);
                return;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to complete container initialization");
                return;
            }

            // A cancellation requested after registration finished also stops here, before any
            // service is resolved or started.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Setting this field turns on the burst-limited handling in
            // OnDispatcherUnhandledException.
            _exceptionService = DiContainer.Resolve<IExceptionService>();

            DiContainer.Resolve<IClientWorkingSetTrimService>().Start();

            Logger.Information("DI Container initialized!");

            var connectionResult = TryConnectToService();

            // OK and WaitingNotRequired both count as success. Any other response logs whether the
            // service process is running and then exits through the exception service.
            switch (connectionResult)
            {
                case EResponse.OK:
                case EResponse.WaitingNotRequired:
                    break;

                default:
                    // The service process is looked up by its file name without the extension,
                    // only for the log message.
                    var serviceIsRunning = Process.GetProcessesByName(
                                                      Path.GetFileNameWithoutExtension(ProductDefinitions.ServiceFileName))
                                                  .Any();

                    Logger.Error("Connecting to the service failed, now exiting (process is running: {IsServiceRunning})",
                                 serviceIsRunning);
                    _exceptionService.HandleExceptionAndExit(new ServiceConnectionException(),
                                                             -44);
                    break;
            }
        }

        #region Thread pool size

        private void UpdateThreadPoolSize()
        {
            // Get current thread pool size
            ThreadPool.GetMinThreads(out var workers, out var completionPorts);

            // Only the worker minimum is raised by 20, and the completion-port minimum is kept.
            // For example, a minimum of 8 workers becomes 28, so that many can start without the
            // pool's thread-injection delay.
            var newWorkers = workers + 20;

            Logger.Information("UpdateMinThreadPoolSize: {Workers} -> {NewWorkers}", workers, newWorkers);

            ThreadPool.SetMinThreads(newWorkers, completionPorts);
        }

        #endregion

        #region DisabledByEmbargo

        /// <summary>
        /// Being a property, it checks the file system on every access.
        /// </summary>
        private static bool IsNonCompliant => File.Exists(ProductDefinitions.TradeComplianceFlagFile);

        private void ShowEmbargoPage()
        {
            DiContainer.RegisterInstance<ITradeComplianceServiceClient>(new NotImplementedTradeComplianceServiceClient());
            DiContainer.RegisterInstance<ITelemetryServiceClient>(new NotImplementedTelemetryServiceClient());
            DiContainer.RegisterInstance<IUiThreadDispatcher>(new NotImplementedUiThreadDispatcher());

            DiContainer.Register<DisabledByEmbargoPageViewModel>();
            DiContainer.Register<DisabledByEmbargoPage>();

            var currentLanguage = TranslationManager.Instance.CurrentLanguage;
            // The current language is applied to the UI thread's cultures before the page is
            // resolved, so the page is created under that culture.
            Thread.CurrentThread.CurrentCulture = currentLanguage;
            Thread.CurrentThread.CurrentUICulture = currentLanguage;

            MainWindow.Content = DiContainer.Resolve<DisabledByEmbargoPage>();
        }

        #endregion
    }

    /// <summary>
    /// Holds a container helper that is used when resolving the taskbar controller.
    /// </summary>
    internal static class DiContainerExtensions
    {
        /// <summary>
        /// Resolves TOut with the given parameter passed in the container's argument array, where
        /// DryIoc can use it to fill a constructor parameter of matching type.
        /// </summary>
        public static TOut Resolve<TIn, TOut>(this IContainer container, TIn parameter) =>
            container.Resolve<TOut>(new object[] {parameter});
    }
}
