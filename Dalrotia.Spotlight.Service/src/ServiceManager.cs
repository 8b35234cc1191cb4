/*
 * Wraps the Windows Service Control Manager for a single service. It finds the service by name and
 * installs or uninstalls it through System.Configuration.Install. It also starts and stops the
 * service with a bounded wait, and uses P/Invoke through ScManager to switch it to automatic start
 * and set its failure actions. Most members are extension methods on ServiceController, so callers
 * can pass the possibly-null result of GetServiceController. Install, uninstall, start, stop, wait
 * and failure-action changes catch their exceptions and log them, so callers learn of problems
 * only from the log. A stop that does not reach Stopped falls back to killing processes named
 * after the service executable.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service
{
    public static class ServiceManager
    {
        //https://msdn.microsoft.com/en-us/library/windows/desktop/ms682450(v=vs.85).aspx
        private const uint AutomaticStart = 0x2;

        /// <summary>
        /// SC_MANAGER_CONNECT, the SCM right needed to open a service handle.
        /// </summary>
        private const uint ScManagerConnect = 0x1;

        /// <summary>
        /// SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG, that is 0x1 | 0x2.
        /// </summary>
        private const uint ServiceQueryAndChangeConfig = 0x3;

        /// <summary>
        /// SERVICE_CHANGE_CONFIG | SERVICE_START, that is 0x2 | 0x10. The start right is required
        /// because the failure actions include SC_ACTION_RESTART.
        /// </summary>
        private const uint ServiceChangeConfigAndStart = 0x12;

        /// <summary>
        /// Upper bound for each WaitForNewStatus call; after it, the caller goes on with whatever
        /// status the service has.
        /// </summary>
        private static readonly TimeSpan ServiceWaitTimeout = TimeSpan.FromSeconds(30);

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(ServiceManager));

        /// <summary>
        /// On timeout or any other error the wait ends with a warning instead of an exception, so
        /// callers check Status afterwards themselves, as UninstallService and StopService do.
        /// </summary>
        public static void WaitForNewStatus(this ServiceController service, ServiceControllerStatus newStatus)
        {
            try
            {
                Logger.Information("Waiting for new service state: {NewStatus} ({ServiceName})", newStatus, service.ServiceName);
                service.WaitForStatus(newStatus, ServiceWaitTimeout);
            }
            catch (Exception e)
            {
                Logger.Warning("Unable to wait for new service state: {Message}", e.Message);
            }
        }

        public static ServiceController GetServiceController(string serviceName)
        {
            // Names are compared case-insensitively, and null is returned when no installed
            // service matches; each call enumerates all services.
            return ServiceController.GetServices()
                .FirstOrDefault(s => string.Equals(s.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase));
        }

        public static void InstallService(
            this ServiceController controller, string serviceName, string displayName, string serviceFileName)
        {
            try
            {
                // An existing service is not reinstalled. A stopped or paused one is set to
                // automatic start and brought back to Running, while a running or pending one is
                // left as it is.
                if (controller != null)
                {
                    Logger.Warning("Service {ServiceName} is already installed", serviceName);
                    {
                        if (controller.Status == ServiceControllerStatus.Stopped ||
                            controller.Status == ServiceControllerStatus.Paused)
                        {
                            Logger.Information("Starting not running service {ServiceName}", serviceName);

                            SetServiceToStartAutomatically(controller);

                            if (controller.Status != ServiceControllerStatus.Running)
                            {
                                controller.Start();
                            }

                            controller.WaitForNewStatus(ServiceControllerStatus.Running);
                        }
                    }
                    return;
                }

                // The LocalSystem account reaches the service installer through its Parent
                // property.
                var processInstaller = new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem };
                // The assemblypath context parameter, quoted so that paths with spaces survive,
                // tells the installer which binary to register. The description repeats the
                // display name.
                var serviceInstaller = new ServiceInstaller
                {
                    Context = new InstallContext(string.Empty, new[] { "/assemblypath=\"" + serviceFileName + "\"" }),
                    DisplayName = displayName,
                    Description = displayName,
                    ServiceName = serviceName,
                    StartType = ServiceStartMode.Automatic,
                    Parent = processInstaller
                };

                Logger.Information("Installing service {ServiceName} ({ServiceFileName})", serviceName, serviceFileName);
                // The empty dictionary serves as the installer's saved state; installation errors
                // end up in the catch and are only logged.
                serviceInstaller.Install(new System.Collections.Specialized.ListDictionary());
            }
            catch (Exception e)
            {
                Logger.Error(e, "Service installation error.");
            }
        }

        public static void UninstallService(
            this ServiceController controller, string serviceName, string serviceFileName)
        {
            try
            {
                if (controller == null)
                {
                    Logger.Warning("Service {ServiceName} is not found.", serviceName);
                    return;
                }

                // Only a Running service is asked to stop; a paused or pending one goes straight
                // to the status check below.
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    Logger.Information("Stopping running service {ServiceName}", serviceName);
                    controller.Stop();

                    controller.WaitForNewStatus(ServiceControllerStatus.Stopped);
                }

                // Covers a stop that timed out as well as states not handled above; the processes
                // are killed before the registration is removed.
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    KillServiceProcess(serviceFileName);
                }

                using (var uninstaller = CreateServiceUninstaller(serviceName))
                {
                    Logger.Information("Uninstalling service {ServiceName}", serviceName);
                    uninstaller.Uninstall(null);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Service uninstall error.");
            }
        }

        /// <summary>
        /// An installer holding only the service name and an empty context is enough for Uninstall,
        /// which removes the service by that name.
        /// </summary>
        private static ServiceInstaller CreateServiceUninstaller(string serviceName)
        {
            return new ServiceInstaller
            {
                Context = new InstallContext(),
                ServiceName = serviceName
            };
        }

        public static void StartService(this ServiceController controller)
        {
            try
            {
                // A running or pending service is left untouched. The start type is reset to
                // automatic before starting, so later boots start it as well.
                if (controller.Status == ServiceControllerStatus.Stopped ||
                    controller.Status == ServiceControllerStatus.Paused)
                {
                    SetServiceToStartAutomatically(controller);

                    controller.Start();
                    controller.WaitForNewStatus(ServiceControllerStatus.Running);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot start service.");
            }
        }

        public static void StopService(this ServiceController controller, string serviceFileName)
        {
            try
            {
                // Paused services are stopped too. After the wait, any state other than Stopped
                // leads to killing the processes.
                if (controller.Status == ServiceControllerStatus.Running ||
                    controller.Status == ServiceControllerStatus.Paused)
                {
                    controller.Stop();
                    controller.WaitForNewStatus(ServiceControllerStatus.Stopped);
                }

                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    KillServiceProcess(serviceFileName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot stop service.");
            }
        }

        /// <summary>
        /// Null arguments and SERVICE_NO_CHANGE leave every other setting as it is, so only the
        /// start type changes. Failures are logged rather than thrown, and each handle that was
        /// opened is closed at the end.
        /// </summary>
        public static void SetServiceToStartAutomatically(this ServiceController controller)
        {
            var manager = ScManager.OpenSCManager(null, null, ScManagerConnect);
            if (manager == IntPtr.Zero)
            {
                Logger.Error("Failed to obtain a handle to the service control manager database.");
            }

            var service = ScManager.OpenService(manager, controller.ServiceName, ServiceQueryAndChangeConfig);
            if (service == IntPtr.Zero)
            {
                Logger.Error("Failed to obtain a handle to service \"{ServiceName}\".", controller.ServiceName);
            }

            var result = ScManager.ChangeServiceConfig(
                service,
                ScManager.SERVICE_NO_CHANGE,
                AutomaticStart,
                ScManager.SERVICE_NO_CHANGE,
                null,
                null,
                IntPtr.Zero,
                null,
                null,
                null,
                null);

            if (result == false)
            {
                // GetLastWin32Error is read here, before the handles below are closed, because
                // closing them can replace the last error.
                Logger.Error(
                    "Failed to update service configuration for service \"{ServiceName}\". ChangeServiceConfig returned error {LastWin32Error}.", controller.ServiceName,
                    Marshal.GetLastWin32Error());
            }

            if (manager != IntPtr.Zero)
            {
                ScManager.CloseServiceHandle(manager);
            }

            if (service != IntPtr.Zero)
            {
                ScManager.CloseServiceHandle(service);
            }
        }

        /// <summary>
        /// The first and second failures restart the service at once, with a delay of 0 ms. The
        /// third and any later failure within the reset period run the worker command built in
        /// SetFailureActions, because the SCM repeats the last action.
        /// </summary>
        public static void EnableFailureActions(this ServiceController controller)
        {
            SetFailureActions(controller, new ScManager.ScAction() { Type = ScManager.SC_ACTION_RESTART, Delay = 0 },
                                          new ScManager.ScAction() { Type = ScManager.SC_ACTION_RESTART, Delay = 0 },
                                          new ScManager.ScAction() { Type = ScManager.SC_ACTION_RUN_COMMAND, Delay = 0 }
                         );
        }

        public static void DisableFailureActions(this ServiceController controller)
        {
            // Passing no actions sets cActions to 0 with a non-null array, which clears the
            // recovery actions.
            SetFailureActions(controller);
        }

        /// <summary>
        /// Copies actions into an unmanaged SC_ACTION array, wraps it in a SERVICE_FAILURE_ACTIONS
        /// block and applies both with ChangeServiceConfig2. Errors are logged, not thrown.
        /// </summary>
        private static void SetFailureActions(ServiceController controller, params ScManager.ScAction[] actions)
        {
            try
            {
                var scmHandle = ScManager.OpenSCManager(null, null, ScManagerConnect);
                if (scmHandle == IntPtr.Zero)
                {
                    throw new Exception("Failed to obtain a handle to the service control manager database");
                }
                var serviceHandle = ScManager.OpenService(scmHandle, controller.ServiceName, ServiceChangeConfigAndStart);
                if (serviceHandle == IntPtr.Zero)
                {
                    // The SCM handle is closed here because this exit comes before the try/finally
                    // that closes both handles.
                    ScManager.CloseServiceHandle(scmHandle);
                    throw new Exception("Failed to obtain a handle to service \"" + controller.ServiceName + "\".");
                }

                IntPtr actionsPointer = IntPtr.Zero;
                IntPtr failureConfigPtr = IntPtr.Zero;
                int lastError;
                try
                {
                    if (actions.Any())
                    {
                        // The structures are written back to back. With structure size s, three
                        // actions go to offsets 0, s and 2s.
                        var sizeOfScAction = Marshal.SizeOf(typeof(ScManager.ScAction));
                        actionsPointer = Marshal.AllocHGlobal(sizeOfScAction * actions.Length);
                        var tempScAddr = actionsPointer.ToInt64();
                        foreach (var action in actions)
                        {
                            Marshal.StructureToPtr(action, (IntPtr)tempScAddr, false);
                            tempScAddr += sizeOfScAction;
                        }
                    }
                    else
                    {
                        // The SCM deletes existing actions only when cActions is 0 and the array
                        // pointer is not null.
                        actionsPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ScManager.ScAction)));
                    }

                    // A reset period of one day, 86,400 seconds, clears the failure count after a
                    // day without failures. The command passes the worker the task's enum name
                    // (the G format) and the quoted service name.
                    var failureConfig = new ScManager.ServiceFailureActions
                    {
                        dwResetPeriod = (int)TimeSpan.FromDays(1).TotalSeconds,
                        lpRebootMsg = null,
                        lpCommand = $"\"{ProductDefinitions.ServiceWorkerPath}\" {Plugin.Interface.Worker.WorkerTaskId.ServiceFailureActions:G} \"{controller.ServiceName}\"",
                        cActions = actions.Length,
                        lpsaActions = actionsPointer,
                    };
                    failureConfigPtr = Marshal.AllocHGlobal(Marshal.SizeOf(failureConfig));
                    Marshal.StructureToPtr(failureConfig, failureConfigPtr, false);

                    var result = ScManager.ChangeServiceConfig2(serviceHandle, ScManager.SERVICE_CONFIG_FAILURE_ACTIONS, failureConfigPtr);
                    // The error code is captured inside the try because the CloseServiceHandle
                    // calls in finally can overwrite the last Win32 error.
                    lastError = result ? 0 : Marshal.GetLastWin32Error();

                    if(result)
                    {
                        // Returning here still runs the finally, which closes both handles and
                        // frees both buffers. FreeHGlobal ignores IntPtr.Zero, so the cleanup also
                        // works for a buffer that was never allocated.
                        return;
                    }
                }
                finally
                {
                    ScManager.CloseServiceHandle(scmHandle);
                    ScManager.CloseServiceHandle(serviceHandle);
                    Marshal.FreeHGlobal(actionsPointer);
                    Marshal.FreeHGlobal(failureConfigPtr);
                }

                // Reached only when ChangeServiceConfig2 returned false.
                Logger.Warning("Can't change FailureAction of service {ServiceName} via API, ChangeServiceConfig2 returned error {Error}", controller.ServiceName, lastError);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Can't change FailureAction for service {ServiceName} via API.", controller.ServiceName);
            }
        }

        /// <summary>
        /// Matches processes by executable name without extension: a file or full path ending in
        /// "Svc.Host.exe" gives "Svc.Host". Every running process with that name is killed.
        /// </summary>
        private static void KillServiceProcess(string serviceFileName)
        {
            Logger.Warning("Terminating still running service {ServiceFileName}", serviceFileName);
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(serviceFileName));

            if (processes.Any())
            {
                foreach (var proc in processes)
                {
                    Logger.Information("Killing process {Id} ({ProcessName})", proc.Id, proc.ProcessName);
                    proc.Kill();
                }
            }
        }
    }
}
