/*
 * Maps an overall antivirus status to the protection modules that must be switched on, and enables
 * them through the module service host. Each enable request runs on a thread pool thread and
 * reports through the caller's callback whether the host answered with success. For the combined
 * status two independent requests start, so the callback fires twice, in no fixed order.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules
{
    public class EndpointProtectionProblemSolver : IProblemSolver
    {
        private readonly IAntivirusModuleServiceHost _antivirusModuleService;
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger;

        public EndpointProtectionProblemSolver(IAntivirusModuleServiceHost antivirusModuleService, ITaskRunner taskRunner)
        {
            _antivirusModuleService = antivirusModuleService;
            _taskRunner = taskRunner;

            _logger = LoggerFactory.GetLogger<EndpointProtectionProblemSolver>(Component.ModuleEpm);
        }

        public void SolveProblems(AntivirusOverallStatus status, Action<bool, bool> finishedAction)
        {
            _logger.Information("Solving problem {Status}...", status);
            // For Ok the callback runs at once with false for both flags. An unsupported status is
            // only logged, and the callback is not invoked.
            switch (status)
            {
                case AntivirusOverallStatus.Ok:
                    _logger.Information("Nothing to fix.");
                    finishedAction?.Invoke(false, false);
                    break;
                case AntivirusOverallStatus.RealTime:
                    EnableModule(AntivirusModule.RealTimeProtection, finishedAction);
                    break;
                case AntivirusOverallStatus.Web:
                    EnableModule(AntivirusModule.WebProtection, finishedAction);
                    break;
                case AntivirusOverallStatus.WebAndRealTime:
                    EnableModule(AntivirusModule.RealTimeProtection, finishedAction);
                    EnableModule(AntivirusModule.WebProtection, finishedAction);
                    break;
                default:
                    _logger.Warning("Solving {Status} not supported.", status);
                    break;
            }
        }

        /// <summary>
        /// Returns immediately, and the callback runs later on the pool thread. The second flag
        /// passed to the callback is false in every call here, and the request is tagged as coming
        /// from the GUI.
        /// </summary>
        private void EnableModule(AntivirusModule module, Action<bool, bool> finishedAction)
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                var result = _antivirusModuleService.SetStatus(new SetStatusArgs
                {
                    Module = module,
                    Status = AntivirusModuleStatus.Enabled,
                    Source = AntivirusActionSource.Gui
                });

                finishedAction?.Invoke(result.Response == Dalrotia.Spotlight.Common.Interface.Response.EResponse.Success, false);
            });
        }
    }
}
