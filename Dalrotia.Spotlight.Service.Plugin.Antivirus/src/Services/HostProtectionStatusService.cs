/*
 * Serves protection status requests from clients and pushes status changes to them as events.
 * GetProtectionStatus can refresh the module status first and then returns the overall status,
 * which GetStatus replaces with RebootPending once a fix has reported that a reboot is needed.
 * FixIssues passes the status to the problem solver and returns success at once. The solver's
 * callback runs on a worker task that records a needed reboot and refreshes the modules. Module
 * status changes are forwarded through SendEvent under the ProtectionStatusChanged name.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;
using Serilog;
using EResponse = Dalrotia.Spotlight.Common.Interface.Response.EResponse;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IProtectionStatusServiceHost), IfAlreadyExported.NotRegisterDefault)]
    public class HostProtectionStatusService : HostBaseService, IProtectionStatusServiceHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostProtectionStatusService>();
        private readonly IProblemSolver _problemSolver;
        private readonly IProtectionModulesStatus _protectionModulesStatus;
        /// <summary>
        /// Written by the fix callback on a worker task and read by GetStatus; once true it stays
        /// true for this instance, so every later status is RebootPending.
        /// </summary>
        private bool _rebootRequired;

        public HostProtectionStatusService(IHostCommunicationService communicationService, IProblemSolver problemSolver, IProtectionModulesStatus protectionModulesStatus)
            : base(communicationService)
        {
            _problemSolver = problemSolver;
            _protectionModulesStatus = protectionModulesStatus;
            _protectionModulesStatus.StatusChanged += OnStatusChanged;
        }

        protected override Type ClientServiceType => typeof(IProtectionStatusServiceClient);

        public event EventHandler<ProtectionStatusChangedEventArgs> ProtectionStatusChanged;

        public ProtectionStatusResponse GetProtectionStatus(GetProtectionStatusArgs args)
        {
            // Refreshing before GetStatus lets a forced request see current module state rather
            // than the cached status.
            if (args.ForceRefresh)
            {
                _protectionModulesStatus.Refresh();
            }
            return new ProtectionStatusResponse
            {
                Response = EResponse.Succeeded,
                AntivirusStatus = GetStatus()
            };
        }

        public DefaultResponse FixIssues(FixIssuesArgs args)
        {
            _logger.Information("Fixing issues {AntivirusOverallStatus}", args.AntivirusOverallStatus);
            // The response is Succeeded whatever the solver later reports; the outcome reaches
            // clients only through later status, not through this reply.
            _problemSolver.SolveProblems(args.AntivirusOverallStatus,
                (success, rebootRequired) =>
                {
                    // Added Task.Run as SDK doesn't return immediately from this call. 
                    // Also if received event callback is triggered inside a locked mutex can be a deadlock.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        _logger.Verbose("Fixing issues result: {Success}, reboot required: {RebootRequired}", success, rebootRequired);
                        if (rebootRequired)
                        {
                            _rebootRequired = true;
                        }
                        // Refreshes the modules after the fix so their status reflects its effect.
                        _protectionModulesStatus.Refresh();
                        _protectionModulesStatus.GetStatus();
                    }
                    );
                }
                );

            return new DefaultResponse
            {
                Response = EResponse.Succeeded,
            };
        }

        private Maybe<AntivirusOverallStatus> GetStatus()
        {
            Maybe<AntivirusOverallStatus> result = _protectionModulesStatus.GetOverallStatus();
            // A missing status is logged as "Unknown".
            _logger.Verbose("GetStatus: {Status}", result.Match(x => x.ToString(), () => "Unknown"));
            // The reboot flag wins even when no module status is available, so the result is then
            // RebootPending rather than empty.
            return _rebootRequired ? (Maybe<AntivirusOverallStatus>) AntivirusOverallStatus.RebootPending : result;
        }

        private void OnStatusChanged(object sender, EventArgs args)
        {
            _logger.Verbose("Status has changed");
            // The status is recomputed when the event is sent, with the reboot override applied,
            // rather than taken from the incoming event.
            SendEvent(nameof(ProtectionStatusChanged), new ProtectionStatusChangedEventArgs()
            {
                Status = GetStatus()
            });
        }
    }
}
