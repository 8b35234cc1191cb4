/*
 * Registers and removes the updater's Windows service through the System.Configuration.Install
 * installer classes. The constructor records whether a service with the configured name already
 * exists, matched case-insensitively. If it does, Install returns Ok at once; otherwise Install
 * registers the updater executable next to this assembly to run as LocalSystem. Uninstall stops a
 * running service and then removes it. Both methods log exceptions and report them as
 * ExitCode.Error.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.ServiceInstaller
{
    [ExportEx(typeof(IUpdaterServiceInstaller))]
    internal class UpdaterServiceInstaller : IUpdaterServiceInstaller
    {
        /// <summary>
        /// Null when no matching service existed at construction. The lookup is not repeated, so a
        /// service installed or removed later goes unnoticed by this instance.
        /// </summary>
        private readonly ServiceController _serviceController;
        private readonly string _serviceName = ProductDefinitions.UpdaterServiceName;
        private readonly string _displayName = ProductDefinitions.UpdaterServiceDisplayName;
        /// <summary>
        /// GetWorkingDirectoryName is static because it runs in a field initializer, where instance
        /// members cannot be used.
        /// </summary>
        private readonly string _serviceFilePath = Path.Combine(GetWorkingDirectoryName(), ProductDefinitions.UpdaterFileName);
        private readonly string _description = ProductDefinitions.UpdaterServiceDisplayName;

        private static readonly ILogger Logger = LoggerFactory.GetLogger<UpdaterServiceInstaller>();

        public UpdaterServiceInstaller()
        {
            _serviceController = ServiceController.GetServices()
                                                  .FirstOrDefault(s => s.ServiceName.Equals(_serviceName, StringComparison.OrdinalIgnoreCase));
        }

        public ExitCode Install()
        {
            if (IsServiceAlreadyInstalled())
                return ExitCode.Ok;

            try
            {
                var serviceProcessInstaller = new ServiceProcessInstaller
                {
                    Account = ServiceAccount.LocalSystem
                };

                // The installer reads the executable path from the assemblypath context parameter.
                // The path is quoted so that one containing spaces stays a single value.
                var parameters = new[] { $"/assemblypath=\"{_serviceFilePath}\"" };
                var context = new InstallContext(string.Empty, parameters);

                var serviceController = new System.ServiceProcess.ServiceInstaller
                {
                    Context = context,
                    ServiceName = _serviceName,
                    DisplayName = _displayName,
                    Description = _description,

                    // MODE_AUTO - Automatically starts every time the system boots up - once Autodelayed started
                    // Make sure, that the Service is only launched, after the system has launched completely
                    // The timing ensures that processes do not conflict - Autodelayed as a parameter
                    StartType = ServiceStartMode.Automatic,
                    DelayedAutoStart = true,
                    Parent = serviceProcessInstaller
                };

                Logger.Information("Installing service \r\n                        Service: {ServiceName}\r\n                        Service File: {FilePath}", _serviceName, _serviceFilePath);
                // The empty dictionary serves as the saved-state store that Install fills in.
                serviceController.Install(new ListDictionary());

                return ExitCode.Ok;
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Error during service installation");
                return ExitCode.Error;
            }
        }

        public ExitCode Uninstall()
        {
            try
            {
                // The service must be stopped before removal. If it does not reach Stopped within
                // 30 seconds, WaitForStatus throws, and Uninstall returns Error without removing
                // the service.
                EnsureServiceIsStopped();

                using (System.ServiceProcess.ServiceInstaller serviceInstaller = CreateServiceUninstaller())
                {
                    Logger.Information("Uninstalling service {ServiceName}", _serviceName);
                    serviceInstaller.Uninstall(null);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Service uninstall error.");
                return ExitCode.Error;
            }

            return ExitCode.Ok;
        }

        private System.ServiceProcess.ServiceInstaller CreateServiceUninstaller() => new System.ServiceProcess.ServiceInstaller
        {
            Context      = new InstallContext(),
            ServiceName = _serviceName
        };

        private bool IsServiceAlreadyInstalled() => _serviceController != null;

        private void EnsureServiceIsStopped()
        {
            // There is nothing to stop when no service was found at construction or it is already
            // stopped; Uninstall still goes on to attempt the removal.
            if ((_serviceController == null) || (_serviceController.Status == ServiceControllerStatus.Stopped))
                return;

            _serviceController.Stop();
            _serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
        }

        private static string GetWorkingDirectoryName()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            var workingDirectoryName = Path.GetDirectoryName(location);

            // Path.GetDirectoryName returns null for a root path, and that null becomes a
            // DirectoryNotFoundException while the instance is being built.
            return workingDirectoryName ?? throw new DirectoryNotFoundException();
        }
    }
}
