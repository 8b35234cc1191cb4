/*
 * Turns a command-line switch into one management action on the product's Windows service and runs
 * it, leaving the Win32 and installer work to ServiceManager's extension methods. ParseMode maps
 * text such as "/install" to a ServiceAction, and RunServiceAction sends it to one private method.
 * Each action method returns true or lets an exception out, so false comes only from a mode with
 * no case. The gated actions rely on IsParentProcessDalrotiaSigned. That method finds the parent
 * process ID with NtQueryInformationProcess and then checks the parent's Authenticode signature.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using Serilog;

namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// Installs, removes, starts and stops the service and sets its recovery options, as chosen by
    /// a command-line switch. Uninstall, stop and disabling recovery go ahead only when the parent
    /// process is signed with the Dalrotia certificate.
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// Optional: every use goes through ?., so a null logger only silences output.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Full path of the service executable, built from the folder of the running assembly.
        /// Install and uninstall require this file to exist, and install registers it as the
        /// service binary.
        /// </summary>
        private readonly string _serviceFileName = Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            ProductDefinitions.ServiceFileName);

        public ServiceHelper(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns the action's result, which is false only when mode has no case, such as
        /// ServiceAction.Unsupported; exceptions thrown by the actions are not caught here.
        /// </summary>
        public bool RunServiceAction(ServiceAction mode)
        {
            switch (mode)
            {
                case ServiceAction.Install:
                    return InstallService();
                case ServiceAction.EnableRecoveryOptions:
                    return EnableRecoveryOptions();
                case ServiceAction.DisableRecoveryOptions:
                    return DisableRecoveryOptions();
                case ServiceAction.Uninstall:
                    return RemoveService();
                case ServiceAction.Start:
                    return StartService();
                case ServiceAction.Stop:
                    return StopService();
            }

            return false;
        }

        /// <summary>
        /// Compares value with every ServiceAction name prefixed by a slash, ignoring case. For
        /// example, "/stop" or "/STOP" gives ServiceAction.Stop, while "stop" without the slash
        /// gives Unsupported. A null value throws, because Equals is called on it.
        /// </summary>
        public ServiceAction ParseMode(string value)
        {
            foreach (ServiceAction mode in Enum.GetValues(typeof(ServiceAction)))
            {
                if (value.Equals($"/{mode}", StringComparison.InvariantCultureIgnoreCase))
                {
                    return mode;
                }
            }

            return ServiceAction.Unsupported;
        }

        private bool InstallService()
        {
            if (!File.Exists(_serviceFileName))
            {
                throw new Exception($"File not found: {_serviceFileName}");
            }

            _logger?.Information("Initializing service controller for {ServiceName}", ProductDefinitions.ServiceName);
            // Null when the service is not registered yet. InstallService is an extension method,
            // so calling it on null is allowed and leads to the fresh-install branch.
            var serviceController = ServiceManager.GetServiceController(ProductDefinitions.ServiceName);
            serviceController.InstallService(ProductDefinitions.ServiceName, ProductDefinitions.ServiceDisplayName, _serviceFileName);

            // Looked up again because the first controller was null for a fresh install. This one
            // is null only if the install did not register the service, which ServiceManager logs
            // instead of throwing.
            var newServiceController = ServiceManager.GetServiceController(ProductDefinitions.ServiceName);
            newServiceController?.EnableFailureActions();

            return true;
        }

        private bool EnableRecoveryOptions()
        {
            _logger?.Information("Initializing service controller for {ServiceName}", ProductDefinitions.ServiceName);
            var serviceController = ServiceManager.GetServiceController(ProductDefinitions.ServiceName);
            // Unlike install, changing recovery options needs an existing service, so a missing
            // one is reported as an exception.
            if (serviceController == null)
            {
                throw new Exception($"Failed to enable recovery options. Service {ProductDefinitions.ServiceName} is not installed.");
            }

            serviceController.EnableFailureActions();

            return true;
        }

        private bool DisableRecoveryOptions()
        {
            // A refusal still returns true, so the caller sees success and the refusal shows only
            // in the log.
            if (!IsParentProcessDalrotiaSigned())
            {
                _logger?.Error("Disabling recovery options is not supported");
                return true;
            }

            _logger?.Information("Initializing service controller for {ServiceName}", ProductDefinitions.ServiceName);
            var serviceController = ServiceManager.GetServiceController(ProductDefinitions.ServiceName);
            if (serviceController == null)
            {
                throw new Exception($"Failed to disable recovery options. Service {ProductDefinitions.ServiceName} is not installed.");
            }

            serviceController.DisableFailureActions();

            return true;
        }

        private bool RemoveService()
        {
            if (!File.Exists(_serviceFileName))
            {
                throw new Exception($"File not found: {_serviceFileName}");
            }

            _logger?.Information("Initializing service controller for {ServiceName}", ProductDefinitions.ServiceName);
            // Looked up before the signature check. A null controller is passed on to
            // UninstallService, which logs that the service is missing.
            var serviceController = ServiceManager.GetServiceController(ProductDefinitions.ServiceName);

            if (!IsParentProcessDalrotiaSigned())
            {
                _logger?.Error("Service uninstallation is not supported");
                return true;
            }

            serviceController.UninstallService(ProductDefinitions.ServiceName, _serviceFileName);

            return true;
        }

        private bool StartService()
        {
            // This lookup only confirms that the service exists; a separate ServiceController is
            // created for the start and disposed afterwards.
            if (ServiceManager.GetServiceController(ProductDefinitions.ServiceName) != null)
            {
                using (var serviceController = new ServiceController(ProductDefinitions.ServiceName))
                {
                    serviceController.StartService();
                }
            }
            else
            {
                _logger?.Error("Cannot start not existing service {ServiceName}", ProductDefinitions.ServiceName);
            }

            return true;
        }

        private bool StopService()
        {
            if (!IsParentProcessDalrotiaSigned())
            {
                _logger?.Error("Service stopping is not supported");
                return true;
            }
            if (ServiceManager.GetServiceController(ProductDefinitions.ServiceName) != null)
            {
                using (var serviceController = new ServiceController(ProductDefinitions.ServiceName))
                {
                    // Passes the bare file name rather than _serviceFileName. StopService uses it
                    // only to find processes by name when the service does not reach Stopped.
                    serviceController.StopService(ProductDefinitions.ServiceFileName);
                }
            }
            else
            {
                _logger?.Error("Cannot stop not existing service {ServiceName}", ProductDefinitions.ServiceName);
            }

            return true;
        }

        private bool IsParentProcessDalrotiaSigned()
        {
            var basicInformation = new Win32Process.ProcessBasicInformation();
            // Information class 0 asks for the basic information block, whose
            // InheritedFromUniqueProcessId holds the parent's process ID. A nonzero NTSTATUS means
            // the query failed, and the check then reports false.
            var status = Win32Process.NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0, ref basicInformation,
                Marshal.SizeOf(basicInformation), out var _);
            if (status != 0)
            {
                _logger?.Error("Failed to get current process information: {Status}", status);
                return false;
            }

            try
            {
                // GetProcessById throws ArgumentException when no process with that ID is running,
                // and the catch below turns that into false.
                var parentProcess = Process.GetProcessById(basicInformation.InheritedFromUniqueProcessId.ToInt32());

                if (parentProcess == null)
                {
                    _logger?.Warning("No parent process found");
                    return false;
                }

                var verifier = new AuthenticodeVerifier();
                // Validates the Authenticode signature of the parent process against the signer
                // name in KnownCommonNames; only IsSuccessful is used.
                var signValidationResult =
                    verifier.VerifySignature(parentProcess, KnownCommonNames.Dalrotia).IsSuccessful;
                _logger?.Verbose("Parent process status: {IsDalrotiaSigned}", signValidationResult);

                return signValidationResult;
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Failed to get parent process information");
                return false;
            }
        }
    }
}
