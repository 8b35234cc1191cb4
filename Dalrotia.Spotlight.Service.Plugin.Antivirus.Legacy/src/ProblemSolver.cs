/*
 * Tries to repair an unhealthy antivirus state given as an AntivirusOverallStatus. For the three
 * shield statuses it first makes sure the matching Windows service runs, which can block for about
 * a minute. It then asks the antivirus over ACP to run its fix-now actions. The result arrives in
 * the broker callback, which sends telemetry and then calls finishedAction with whether the
 * request succeeded and whether a reboot is needed; that reboot flag comes from DisableSdkMode,
 * run before the request is sent.
 */
using System;
using System.ServiceProcess;
using Dalrotia.Acp;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
    public class ProblemSolver : IProblemSolver
    {
        private readonly IAcpMessageBroker _acpMessageBroker;

        private readonly IServicesBackend _servicesBackend;

        private readonly IRegistry _registry;

        private readonly ITelemetryServiceHost _telemetryService;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProblemSolver>(Component.Plugin);

        public ProblemSolver(IAcpMessageBroker acpMessageBroker, IServicesBackend servicesBackend,
            IRegistry registry, ITelemetryServiceHost telemetryService)
        {
            _acpMessageBroker = acpMessageBroker;
            _servicesBackend = servicesBackend;
            _registry = registry;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// For Ok, finishedAction is called at once. On every other branch it is called only from
        /// the ACP response callback, so it runs only if the broker delivers a response.
        /// </summary>
        public void SolveProblems(AntivirusOverallStatus status, Action<bool, bool> finishedAction)
        {
            _logger.Information("Solving problem {Status}...", status);
            switch (status)
            {
                case AntivirusOverallStatus.Ok:
                    _logger.Information("Nothing to fix.");
                    // The first argument is false here although nothing failed, because no fix
                    // request was sent.
                    finishedAction?.Invoke(false, false);
                    return;

                case AntivirusOverallStatus.NotProtectedByAntivirusService:
                    MakeSureServiceIsRunning(AntivirusService.AntiVirService);
                    // DisableSdkMode runs before the request is dispatched, so the registry value
                    // is already gone when the antivirus starts fixing. Its result becomes the
                    // reboot flag passed to finishedAction.
                    LetAntivirusFixProblems(status, DisableSdkMode(), finishedAction);
                    return;

                case AntivirusOverallStatus.NotProtectedByMailShield:
                    MakeSureServiceIsRunning(AntivirusService.AntiVirMailService);
                    LetAntivirusFixProblems(status, needsReboot: false, finishedAction: finishedAction);
                    return;

                case AntivirusOverallStatus.NotProtectedByWebShield:
                    MakeSureServiceIsRunning(AntivirusService.AntiVirWebService);
                    LetAntivirusFixProblems(status, needsReboot: false, finishedAction: finishedAction);
                    return;

                // Other statuses, such as ProductSuspended or update failures, start no service
                // but still clear SDKMode and send the same request.
                default:
                    LetAntivirusFixProblems(status, DisableSdkMode(), finishedAction);
                    return;
            }
        }

        /// <summary>
        /// Sends PUT /fixnow-actions with no body and returns immediately. Telemetry always records
        /// an automatic attempt to turn the module on, with success or error taken from the status
        /// code. A failing code gives Result error and finishedAction(false, needsReboot).
        /// </summary>
        private void LetAntivirusFixProblems(AntivirusOverallStatus status, bool needsReboot,
            Action<bool, bool> finishedAction)
        {
            _logger.Information("Triggering AntiVirus to fix problems...");
            var request = Request.Create("PUT", "antivirus", "/fixnow-actions");
            _acpMessageBroker.DispatchRequest(request, response =>
                {
                    var isOk = response.StatusCode.IsSuccess();
                    if (isOk)
                    {
                        _logger.Information("Triggering AntiVirus to fix problems succeeded");
                    }
                    else
                    {
                        _logger.Error("Triggering AntiVirus to fix problems failed with code {StatusCode}",
                            response.StatusCode);
                    }

                    _telemetryService.ProtectionModules(new TelemetryProtectionModulesArgs
                    {
                        Source = ProtectionModuleSource.automatic,
                        Module = GetTelemetryProtectionModuleType(status),
                        Value = ProtectionModuleValue.on,
                        Result = isOk
                            ? ProtectionModuleStateChangeResult.success
                            : ProtectionModuleStateChangeResult.error,
                    });

                    finishedAction?.Invoke(isOk, needsReboot);
                }
            );
        }

        /// <summary>
        /// Returns true only when SDKMode existed under the key and was deleted. A missing value,
        /// or an exception while checking or deleting, returns false, so no reboot is requested.
        /// The exception is logged and swallowed, so the fix request still goes out.
        /// </summary>
        private bool DisableSdkMode()
        {
            try
            {
                var key = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\avgntflt";
                if (_registry.ContainsValue(key, "SDKMode", false))
                {
                    _logger.Information("Disabling SDKMode");
                    _registry.DeleteValue(key, "SDKMode", false);
                    // must reboot to change SDK Mode to NORMAL
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to make sure sdk mode is disabled");
            }

            return false;
        }

        private enum AntivirusService
        {
            AntiVirService,
            AntiVirMailService,
            AntiVirWebService
        };

        /// <summary>
        /// Any state other than Stopped, including StartPending or Paused, is left alone. If the
        /// status cannot be read, the code goes on and tries to start the service. The service name
        /// is the enum member's ToString, so renaming a member changes which service is addressed.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void MakeSureServiceIsRunning(AntivirusService service)
        {
            try
            {
                if (_servicesBackend.GetServiceStatus(service.ToString(), out var status)
                    && status != ServiceControllerStatus.Stopped)
                {
                    _logger.Information("{Service} service is not stopped. Current status is {Status}",
                        service, status);
                    return;
                }

                // you cannot manually start a disabled service, so enable it again
                if (_servicesBackend.GetServiceStartMode(service.ToString(), out var startMode)
                    && startMode == ServiceStartMode.Disabled)
                {
                    _logger.Warning("{Service} service is disabled. Enabling it again", service);
                    _servicesBackend.SetServiceStartMode(service.ToString(), ServiceStartMode.Automatic);
                }

                // This blocks the caller, and with it the fix request, until the service runs or
                // 60 seconds pass.
                _logger.Information("Starting {Service} service...", service);
                _servicesBackend.StartService(service.ToString());
                WaitServiceIsRunning(service, TimeSpan.FromSeconds(60));
            }
            catch (Exception e)
            {
                // it's ok even if the service is not restarted, AV can restart it itself
                _logger.Error(e, "Failed to make sure {Service} is running", service);
            }
        }

        /// <summary>
        /// Polls every 10 seconds until the status reads Running or the deadline passes; with 60
        /// seconds that is about six checks. On timeout it returns silently, so callers cannot tell
        /// whether the service came up.
        /// </summary>
        private void WaitServiceIsRunning(AntivirusService service, TimeSpan timeOut)
        {
            var timeToEnd = DateTime.Now.AddMilliseconds(timeOut.TotalMilliseconds);
            while (DateTime.Now < timeToEnd)
            {
                if (_servicesBackend.GetServiceStatus(service.ToString(), out var status)
                    && status == ServiceControllerStatus.Running)
                {
                    break;
                }

                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Service and suspension cases map to system protection, web shield and filter update
        /// failures to web, mail shield and engine update failures to mail, and all else, including
        /// UpdateFailed, to unknown.
        /// </summary>
        private ProtectionModuleType GetTelemetryProtectionModuleType(AntivirusOverallStatus status)
        {
            switch (status)
            {
                case AntivirusOverallStatus.NotProtectedByAntivirusService:
                case AntivirusOverallStatus.ProductSuspended:
                    return ProtectionModuleType.system_protection;
                case AntivirusOverallStatus.NotProtectedByWebShield:
                case AntivirusOverallStatus.UpdateFilterFailed:
                    return ProtectionModuleType.web_protection;
                case AntivirusOverallStatus.NotProtectedByMailShield:
                case AntivirusOverallStatus.UpdateEngineFailed:
                    return ProtectionModuleType.mail_protection;
                case AntivirusOverallStatus.UpdateFailed:
                    return ProtectionModuleType.unknown;
                default:
                    return ProtectionModuleType.unknown;
            }
        }
    }
}
