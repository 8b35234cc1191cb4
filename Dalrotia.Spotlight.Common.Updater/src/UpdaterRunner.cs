/*
 * Performs one updater action, chosen by the run mode. Create builds the container and resolves
 * the runner, which receives its collaborators, including the container itself, through its
 * constructor; Dispose releases the container. Run installs a last-chance exception handler,
 * enforces TLS 1.2 or higher, and logs the options. It then dispatches to one of four paths:
 * service install, service uninstall, check only, or the default check-and-install. The default
 * path holds a global single-instance mutex while it records the check time and runs the service
 * on the cached update list. Each path turns exceptions into ExitCode.Error.
 */
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Updater;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using DryIoc;
using Serilog;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.ServiceInstaller;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Common.Updater;

/// <summary>
/// The export attribute is what makes RegisterExports in ContainerFactory register this class, so
/// Create can resolve it.
/// </summary>
[Export]
internal sealed class UpdaterRunner : IDisposable
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<UpdaterRunner>();

    private readonly IUpdateInfoProvider _updateInfoProvider;
    private readonly IProgramOptions _programOptions;
    private readonly IUpdaterInfo _updaterInfo;
    private readonly IRegistry _registry;
    private readonly IInstallationPrerequisites _prerequisites;
    private readonly IEnvironment _environment;
    /// <summary>
    /// Lazy, so the service installer is constructed only when the install or uninstall mode
    /// actually uses it.
    /// </summary>
    private readonly Lazy<IUpdaterServiceInstaller> _serviceInstaller;
    private readonly IUpdaterServiceContextFactory _updaterServiceContextFactory;
    private readonly IContainer _container;
    private readonly ISingleInstanceFactory _singleInstanceFactory;

    /// <summary>
    /// The constructor the container uses; it supplies a new SingleInstanceFactory, while the
    /// internal overload lets a different ISingleInstanceFactory be passed in.
    /// </summary>
    public UpdaterRunner(IUpdateInfoProvider updateInfoProvider, IProgramOptions programOptions, IUpdaterInfo updaterInfo, IRegistry registry,
        IInstallationPrerequisites prerequisites, IEnvironment environment, Lazy<IUpdaterServiceInstaller> serviceInstaller,
        IUpdaterServiceContextFactory updaterServiceContextFactory, IContainer container)
        : this(updateInfoProvider, programOptions, updaterInfo, registry, prerequisites, environment, serviceInstaller, updaterServiceContextFactory, container, new SingleInstanceFactory())
    {
    }

    internal UpdaterRunner(IUpdateInfoProvider updateInfoProvider, IProgramOptions programOptions, IUpdaterInfo updaterInfo, IRegistry registry,
        IInstallationPrerequisites prerequisites, IEnvironment environment, Lazy<IUpdaterServiceInstaller> serviceInstaller,
        IUpdaterServiceContextFactory updaterServiceContextFactory, IContainer container, ISingleInstanceFactory singleInstanceFactory)
    {
        _updateInfoProvider = updateInfoProvider;
        _programOptions = programOptions;
        _updaterInfo = updaterInfo;
        _registry = registry;
        _prerequisites = prerequisites;
        _environment = environment;
        _serviceInstaller = serviceInstaller;
        _updaterServiceContextFactory = updaterServiceContextFactory;
        _container = container;
        _singleInstanceFactory = singleInstanceFactory;
    }

    /// <summary>
    /// The container stays referenced by the runner it resolved, and Dispose releases it, so
    /// disposing the runner ends the container's lifetime.
    /// </summary>
    public static UpdaterRunner Create()
    {
        return new ContainerFactory().CreateContainer().Resolve<UpdaterRunner>();
    }

    public ExitCode Run()
    {
        // Catches exceptions that escape the try below, for example on other threads; the handler
        // logs them and exits with ExitCode.UnhandledException.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        
        // Done before any mode runs, so every later update or installer call is already covered.
        ServicePointManagerSetup.EnforceTls12OrHigherSupport();

        try
        {
            _logger.Information("Updater version: {Version}", _updaterInfo.Version.ToVersionString("N/A"));
            _logger.Information("Run mode: {RunMode}", _programOptions.RunMode);
            _logger.Information("Skip version check: {SkipVersionCheck}", _programOptions.SkipVersionCheck);

            switch (_programOptions.RunMode)
            {
                case UpdaterRunMode.InstallService:
                    return IntallService();

                case UpdaterRunMode.UninstallService:
                    return UninstallService();

                case UpdaterRunMode.CheckOnly:
                    return CheckUpdates();

                default:
                    _logger.Information("Using default run mode : CheckAndInstall");

                    var exitCode = CheckAndInstall();
                    // When not interactive, the result is always Success: an Error or
                    // UpdatesInstalled from CheckAndInstall is reported as 0-equivalent Success.
                    // An interactive run gets the real code.
                    return _environment.UserInteractive ? exitCode : ExitCode.Success;
            }
        }
        catch (Exception exception)
        {
            _logger.Fatal(exception, "Unhandled Exception");
            return ExitCode.Error;
        }
    }

    public void Dispose()
    {
        _container.Dispose();
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is not guaranteed to be an Exception, so any other object is wrapped
        // using its ToString text.
        var exception = e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject.ToString());
        _logger.Fatal(exception, "Unhandled Exception");
        Environment.Exit((int)ExitCode.UnhandledException);
    }

    private ExitCode IntallService()
    {
        return _serviceInstaller.Value.Install();
    }

    private ExitCode UninstallService()
    {
        return _serviceInstaller.Value.Uninstall();
    }

    private ExitCode CheckUpdates()
    {
        try
        {
            if (!_prerequisites.CanCheckForUpdates())
            {
                // A failed prerequisite check returns Error without throwing, so nothing is logged
                // here for it.
                return ExitCode.Error;
            }

            var updateInfo = _updateInfoProvider.Get();
            // Uses the fresh Get result; any entry means UpdatesAvailable, and an empty sequence
            // means Success.
            return updateInfo.Any() ? ExitCode.UpdatesAvailable : ExitCode.Success;
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Error while checking for updates.");

            return ExitCode.Error;
        }
    }

    private void UpdateLastCheckDate()
    {
        _logger.Verbose("Updating last update check date");

        // The value stored is the current UTC time in seconds since the Unix epoch, cast to int.
        _registry.SetIntegerValue(ProductDefinitions.RegKey, "LastUpdateCheck", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), false);
    }

    private ExitCode CheckAndInstall()
    {
        try
        {
            // The global mutex stays open until the end of this block, so it covers the
            // prerequisite check, the registry write and the service run; disposing it releases
            // ownership if it was obtained.
            using (var singleInstance = _singleInstanceFactory.CreateGlobal(ProductDefinitions.UpdaterMutexName))
            {
                if (!_prerequisites.CanInstallUpdates(singleInstance))
                {
                    return ExitCode.Error;
                }

                // Written only after the prerequisites pass, so a rejected run leaves the previous
                // timestamp unchanged.
                UpdateLastCheckDate();

                // Uses GetCached, whereas the check-only mode calls Get.
                var updateInfo = _updateInfoProvider.GetCached();
                // Called even when the list is empty.
                RunService(updateInfo);

                // The result depends only on whether the list had entries, not on anything
                // RunService reports.
                return updateInfo.Any() ? ExitCode.UpdatesInstalled : ExitCode.Success;
            }
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Error while checking and installing updates.");

            return ExitCode.Error;
        }
    }

    private void RunService(System.Collections.Generic.IEnumerable<UpdateInfo> updateInfo)
    {
        // A new service context is created for each call and given the whole update list.
        _updaterServiceContextFactory.Create().Run(updateInfo);
    }
}
