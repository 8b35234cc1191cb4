/*
 * Base WPF application that prepares the process before derived apps run. The constructor
 * restricts DLL loading on OS version 6.2 or later, sets up logging, hooks unhandled dispatcher
 * exceptions and assembly loads, and enforces TLS. OnStartup writes WebBrowser control registry
 * settings before the base startup. Initialize builds the container through the derived
 * InitializeDiContainer, initializes core modules, checks for another instance, loads the color
 * scheme and sets up view models. OnExit cancels pending initialization and then disposes the
 * owned resources once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Dalrotia.Spotlight.Common;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Mutexes;
using Dalrotia.Spotlight.UI.Application.Base.Prism;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using DryIoc;
using Serilog;
using Registry = Dalrotia.Spotlight.Common.Utils.Settings.Registry;

namespace Dalrotia.Spotlight.UI.Application.Base
{
    public abstract class BaseApp : System.Windows.Application, IDisposable
    {
        protected ILogger Logger { get; }

        protected IContainer DiContainer { get; private set; }

        protected ApplicationBootstrapper Bootstrapper { get; private set; }

        protected CancellationTokenSource InitializationCts { get; } = new CancellationTokenSource();

        /// <summary>
        /// The mutex name comes from the process name, so two copies of the same executable
        /// collide; the ownership attempt happens when the app object is constructed.
        /// </summary>
        private readonly ISingleInstance _singleInstance = new SingleInstance(Process.GetCurrentProcess().ProcessName);
        /// <summary>
        /// Compared with each loaded assembly's directory in OnAssemblyLoad.
        /// </summary>
        private readonly string _executingAssemblyDirectoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// An int rather than a bool so Interlocked.Exchange can make disposal run only once.
        /// </summary>
        private int _disposed = 0;

        protected BaseApp()
        {
            Profiler.Countdown("App started");

            if (Environment.OSVersion.Version >= new Version("6.2"))
            {
                // Make sure apps don't load .dll's from injected directories
                DllHijackPreventionHelper.PreventDllHijacking();
            }

            Logger = LoggerFactory.GetLogger<BaseApp>();
            Logger.Information("{AssemblyName} version: {Version} ({BuildDate})", Assembly.GetEntryAssembly().GetName().Name, ProductDefinitions.Version, ProductDefinitions.BuildDate);

            DispatcherUnhandledException += OnDispatcherUnhandledException;
            // Subscribed in the constructor, so every assembly loaded from here on goes through
            // OnAssemblyLoad.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;

            ServicePointManagerSetup.EnforceTls12OrHigherSupport();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void OnAnotherInstanceIsRunning();
        protected abstract IContainer InitializeDiContainer();

        protected virtual void Dispose(bool disposing)
        {
            // Exchange returns the old value, so a second call, for example an explicit Dispose
            // after OnExit, sees 1 and does nothing.
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
                return;

            if (disposing)
            {
                _disposable.Dispose();
                _singleInstance.Dispose();
                DiContainer?.Dispose();
                InitializationCts.Dispose();
            }
        }

        protected virtual void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only logs; e.Handled is left unset, so WPF still treats the exception as unhandled.
            Logger.Fatal(e.Exception, "Unhandled Exception");
        }

        protected virtual Task Initialize()
        {
            Profiler.Countdown("base.OnStartup");

            DiContainer = InitializeDiContainer();
            Bootstrapper = ApplicationBootstrapper.Create(DiContainer);

            Logger.Information("Initializing core modules");
            Bootstrapper.InitializeCoreModules();
            Logger.Information("Initialization of core modules completed!");

            Profiler.Countdown("Container is initialized");

            // Checked only after the container exists, so the derived hook can resolve services.
            // Initialize does not stop here; whether to exit is up to OnAnotherInstanceIsRunning.
            if (IsOtherInstanceRunning())
            {
                OnAnotherInstanceIsRunning();
            }

            Profiler.Countdown("Another running instance is checked");

            LoadResources();

            Profiler.Countdown("Loaded resources");

            ViewModel.InitViewModel(DiContainer);

            // Everything above runs synchronously; overrides may await their own work after
            // calling base.
            return Task.CompletedTask;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            SetupWebBrowserComponent();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Cancelled before Dispose because Dispose disposes this token source, and a Connect
            // waiting on the token must see the cancellation first.
            InitializationCts.Cancel();
            Dispose();
            base.OnExit(e);
        }

        protected void OnWindowLoaded()
        {
            // The subscription is added to _disposable, so it ends when the app is disposed; the
            // direct call below applies the current language at once.
            _disposable.Add(TranslationManager.Instance.LanguageChangeFeed.Subscribe(_ =>
            {
                InitializeLanguage();
            }));

            InitializeLanguage();
        }

        protected EResponse TryConnectToService()
        {
            // With the installer mutex present the connection may wait up to five minutes;
            // otherwise it waits up to fifteen seconds.
            var serviceStartTimeout = DiContainer.Resolve<IMutexHelper>().Exists(ProductDefinitions.InstallerMutexName)
                                          ? TimeSpan.FromMinutes(5)
                                          : TimeSpan.FromSeconds(15);

            Logger.Information("Connecting to service...");
            var result = DiContainer.Resolve<IConnectionServiceClient>().Connect(serviceStartTimeout, InitializationCts.Token);
            Logger.Information("Connecting to host service result: {Result}", result.Response);

            return result.Response;
        }

        protected EResponse TryDisconnectFromService()
        {
            // Any exception, including a failure to resolve the client, becomes EResponse.Error,
            // whereas TryConnectToService lets exceptions propagate.
            try
            {
                Logger.Information("Disconnecting from service...");
                var result = DiContainer.Resolve<IConnectionServiceClient>().Disconnect();
                Logger.Information("Disconnected to host service result: {Result}", result.Response);
                return result.Response;
            }
            catch
            {
                return EResponse.Error;
            }
        }

        protected bool IsOtherInstanceRunning()
        {
            return !_singleInstance.IsFirst;
        }

        private void InitializeLanguage()
        {
            Logger.Information("Loading user selected language");
            var lang = TranslationManager.Instance.CurrentLanguage;

            // https://www.pluralsight.com/courses/wpf-localization-applying-translations
            Thread.CurrentThread.CurrentCulture = lang;
            // These settings affect only the calling thread, so other threads keep their own
            // cultures.
            Thread.CurrentThread.CurrentUICulture = lang;
        }

        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Dynamic assemblies have no file location, so they are skipped before Location is
            // read.
            if (args.LoadedAssembly.IsDynamic)
                return;

            var pathToLoadedAssembly = Path.GetDirectoryName(args.LoadedAssembly.Location);
            // Only assemblies from the application's own directory are checked. One in that
            // directory that is missing from the SpotlightFiles list ends the process; assemblies
            // from other directories pass.
            if (_executingAssemblyDirectoryName == pathToLoadedAssembly && !SpotlightFiles.GetAbsolutePathOfAllAssemblies(true).Contains(args.LoadedAssembly.Location))
            {
                WriteEventLogEntry("Unknown assembly loaded: " + args.LoadedAssembly.Location);
                Environment.Exit((int)ExitCode.UnknownAssemblyLoaded);
            }
        }

        private static void WriteEventLogEntry(string message)
        {
            try
            {
                // The process name is used as the event source.
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, message, EventLogEntryType.Error);
            }
            catch
            {
                // when event source/event log does not exist => exception => ignore
            }
        }

        private void LoadResources()
        {
            Logger.Information("Loading resources");
            DiContainer.Resolve<IColorSchemeSelector>().Initialize();
        }

        private static void SetupWebBrowserComponent()
        {
            // Runs from OnStartup before base.OnStartup, so the registry values are in place
            // before any window is shown.
            var configurator = new WebBrowserComponentConfigurator(new Registry(new Impersonate()));
            configurator.UseLatestInternetExplorerEngine();
            configurator.EnableHighDpiSupport();

            configurator.EnableTls12Support();
        }
    }
}
