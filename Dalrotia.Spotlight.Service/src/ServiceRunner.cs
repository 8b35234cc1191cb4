/*
 * Hosts the service process. Run first hands the first argument to the install helper, then stops
 * if another copy of this executable already holds the global single-instance guard. Otherwise it
 * picks console or service mode and passes a container factory to the matching application
 * context. The logger is lazy and waits for the assembly verification task, so no logging happens
 * before verification ends. Building the container loads a fixed assembly list plus custom
 * assemblies, registers their exports, and then lets every resolved IModule add its own
 * registrations; Dispose releases the guard and the container once.
 */
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Core;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIoc.MefAttributedModel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service
{
    internal sealed class ServiceRunner : IDisposable
    {
        /// <summary>
        /// Awaited before the logger is created, before the console-mode container is built, and
        /// before unhandled exceptions are logged; service mode hands it on to the service context.
        /// </summary>
        private readonly Task _assembliesVerificationTask;
        /// <summary>
        /// Created on the first read of Value, and the factory blocks on the verification task, so
        /// the first log call on any path can wait until verification finishes.
        /// </summary>
        private readonly Lazy<ILogger> _logger;
        /// <summary>
        /// Assigned inside the container-creation callback, so it stays null until a container has
        /// actually been built.
        /// </summary>
        private Container? _container;
        /// <summary>
        /// Starts at 0; Interlocked.Exchange sets it to 1, so only the first Dispose call releases
        /// resources, even when calls race.
        /// </summary>
        private int _disposed;
        /// <summary>
        /// Keyed by the process name, so a second run of the same executable sees IsFirst as false.
        /// </summary>
        private readonly ISingleInstance _singleInstance = new GlobalSingleInstance(Process.GetCurrentProcess().ProcessName);

        public ServiceRunner(Task assembliesVerificationTask)
        {
            _assembliesVerificationTask = assembliesVerificationTask;
            _logger = new(() =>
            {
                _assembliesVerificationTask.Wait();
                return LoggerFactory.GetLogger<ServiceRunner>();
            });

            // Hooked in the constructor so failures anywhere in Run, including install actions,
            // are logged.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        public void Run(string[] args)
        {
            // Applied before any argument handling, so install actions and both run modes start
            // with the same TLS setting.
            ServicePointManagerSetup.EnforceTls12OrHigherSupport();
            try
            {
                // When the helper reports that it handled the argument, Run ends here; otherwise
                // the same argument is parsed again below as a run mode.
                if (ServiceInstall(args))
                {
                    return;
                }

                if (!_singleInstance.IsFirst)
                {
                    _logger.Value.Warning("There is already another instance running");
                    return;
                }

                // For example "/console" selects Console, and an unrecognised or missing argument
                // selects Service.
                var runMode = GetRunMode(args);
                RunService(runMode);
            }
            catch (Exception ex)
            {
                // Exceptions from setup and from the context's Run are logged as fatal here
                // instead of leaving Run.
                _logger.Value.Fatal(ex, "Unhandled Exception");
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            _singleInstance?.Dispose();
            _container?.Dispose();
        }

        /// <summary>
        /// Returns false without touching the logger when there are no arguments; otherwise the
        /// helper's result for the parsed first argument decides whether Run stops.
        /// </summary>
        private bool ServiceInstall(string[] args)
        {
            if (args.Length < 1)
            {
                return false;
            }

            _logger.Value.Information("Service action parameter : {Parameter}", args[0]);

            var serviceHelper = new ServiceHelper(_logger.Value);
            return serviceHelper.RunServiceAction(serviceHelper.ParseMode(args[0]));
        }

        /// <summary>
        /// Creates the log directory if it is missing, then grants authenticated users read and
        /// write access to it.
        /// </summary>
        private static void SetupPermissionsForLogFilesDirectory()
        {
            if (!Directory.Exists(ProductDefinitions.LogFilePath))
            {
                Directory.CreateDirectory(ProductDefinitions.LogFilePath);
            }

            FileSystemSecurityHelper.GrantReadWriteAccess(ProductDefinitions.LogFilePath, WellKnownSidType.AuthenticatedUserSid);
        }

        /// <summary>
        /// Thread pool and log directory setup run in both modes. Console mode waits for
        /// verification and builds the container immediately, while service mode passes a lazy
        /// container and the verification task so the service context decides when to build it.
        /// </summary>
        private void RunService(ServiceRunMode runMode)
        {
            UpdateThreadPoolSize();
            SetupPermissionsForLogFilesDirectory();

            IApplicationContext applicationContext;
            if (runMode == ServiceRunMode.Console)
            {
                _assembliesVerificationTask.Wait();
                applicationContext = new ConsoleApplicationContext(CreateDiContainer());
            }
            else
            {
                applicationContext = new ServiceApplicationContext(new Lazy<IContainer>(CreateDiContainer), _assembliesVerificationTask);
            }
            applicationContext.Run();
        }

        private static void UpdateThreadPoolSize()
        {
            // Only the worker minimum rises by 50; for example minimums of 8 workers and 8
            // completion threads become 58 and 8.
            ThreadPool.GetMinThreads(out var minThreadsWorker, out var minThreadsCompletion);
            ThreadPool.SetMinThreads(minThreadsWorker + 50, minThreadsCompletion);
        }

        private IContainer CreateDiContainer()
        {
            return new ContainerFactory(_logger.Value).CreateContainer(container =>
                {
                    // Stored before any assembly is loaded, so ResolveFromCustomFolder can resolve
                    // IEndpointProtectionInfo from this container during the loads below.
                    _container = container as Container;
                    TranslationManager.Container = container;

                    // inject instances whose lifetime should be considered the service lifetime
                    container.Register<IHostCommunicationService, Common.Communication.PipeRpc.HostCommunicationService>(setup: Setup.With(trackDisposableTransient: true));
                    container.Register<IConnectionServiceHost, HostConnectionService>(Reuse.Singleton);
                    container.Register<IProcessAccess, ProcessAccess>(Reuse.Singleton);
                    container.RegisterInstance(typeof(ITranslator), TranslationManager.ServiceInstance);
                    container.RegisterInstance(typeof(ITranslationManager), TranslationManager.ServiceInstance);
                    container.RegisterInstance(typeof(IFileSizeLocalizer), new FileSizeLocalizer(TranslationManager.ServiceInstance));
                    container.Register<INativeBridge, NativeBridge>(Reuse.Singleton);
                    container.Register<IEndpointProtectionInfo, EndpointProtectionInfo>(Reuse.Singleton);
                    // Hooked before the loads, so dependencies that normal probing cannot find are
                    // looked up in an endpoint protection SDK folder.
                    AppDomain.CurrentDomain.AssemblyResolve += ResolveFromCustomFolder;

                    // Each file is resolved against the application base directory, loaded, and
                    // has its exports registered in parallel through PLINQ. A failed load surfaces
                    // from ForAll, wrapped in an AggregateException, and ends container creation.
                    new List<string>
                    {
                        "ProductLabel.dll",
                        ProductDefinitions.ServiceFileName,
                        "Common.Communication.dll",
                        "Common.Telemetry.dll",
                        "Service.Core.dll",
                        "Common.Utils.dll",
                        "Service.Licensing.dll",
                        "Common.Messaging.dll",
                        "Service.Plugin.Antivirus.dll",
                        "Plugin.Firewall.Common.dll",
                        "Service.Plugin.PasswordManager.dll",
                        "Service.Plugin.SoftwareUpdater.dll",
                        "Service.Plugin.SystemSpeedup.dll",
                        "Service.Plugin.Vpn.dll",
                        "Service.Plugin.PrivacyPal.dll",
                        "Service.Plugin.Firewall.dll",
                        "Service.Plugin.Ncp.dll",
                        "Service.Plugin.Ncp.Interface.dll",
                        "Service.Plugin.GameBooster.dll",
                        "Service.Plugin.SecureBrowser.dll",
                        "Backends.dll",
                        "Service.Database.dll",
                        "Dalrotia.Oxygen.Common.dll",
                        "Dalrotia.Oxygen.Ncp.dll",
                        "Dalrotia.Oxygen.StatReporter.dll",
                        "Dalrotia.Oxygen.MtsClient.dll",
                        "Dalrotia.Oxygen.Spoc.dll",
                        "Dalrotia.Oxygen.JSInterpreter.dll",
                        "Dalrotia.Common.Crypto.dll",
                        "Dalrotia.Common.JWT.dll",
                        "Dalrotia.Common.ZipArchive.dll",
                        "Dalrotia.Common.Utils.dll",
                    }.Concat(ProductDefinitions.CustomAssemblies)
                    .AsParallel()
                    .Select(file => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                    .ForAll(assembly =>
                     {
                         container.RegisterExports(assembly);
                     });

                    // Runs only after all exports are registered, so every exported IModule can be
                    // resolved here and register further types.
                    LoadModules(container);
                });
        }

        private static void LoadModules(IContainer container)
        {
            foreach (var module in container.ResolveMany<IModule>())
            {
                module.RegisterTypes(container);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Waits for verification first, because the lazy logger cannot be created before it
            // completes. It then logs and ends the process with exit code -1.
            _assembliesVerificationTask.Wait();
            // Exception objects that are not Exception instances are wrapped using their string
            // form.
            var ex = e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject.ToString());
            _logger.Value.Fatal(ex, "Unhandled Exception");
            Environment.Exit(-1);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            _logger.Value.Fatal(e.Exception, "Unobserved Task Exception");
            // Marks the exception as observed after logging, so the runtime stops treating it as
            // unhandled.
            e.SetObserved();
        }

        private static ServiceRunMode GetRunMode(string[] args)
        {
            // Leading slashes are stripped and case is ignored, so "/Console" and "console" give
            // the same mode; any failed parse falls back to Service.
            if ((args.Any()) && Enum.TryParse(args.First().TrimStart('/'), true, out ServiceRunMode runMode))
            {
                return runMode;
            }

            return ServiceRunMode.Service;
        }

        private Assembly ResolveFromCustomFolder(object sender, ResolveEventArgs args)
        {
            var endpointProtectionInfo = _container?.Resolve<IEndpointProtectionInfo>();
            var currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            // A known version below EppFirst2025Version selects the legacy SDK folder; an unknown
            // or newer version selects the current one.
            var folder = (endpointProtectionInfo.Version.TryGetValue(out var version)
                          && version < endpointProtectionInfo.EppFirst2025Version)
                        ? Path.Combine(currentFolder, "EndpointProtectionSdkLegacy")
                        : Path.Combine(currentFolder, "EndpointProtectionSdk");
            var assemblyPath = new AssemblyName(args.Name).Name + ".dll";
            var path = Path.Combine(folder, assemblyPath);
            if (File.Exists(path))
            {
                _logger.Value.Debug("Loading {AssemblyName} from {Path}", assemblyPath, folder);
                return Assembly.LoadFrom(path);
            }

            // Returning null leaves the resolution failure to the runtime.
            return null;
        }
    }
}
