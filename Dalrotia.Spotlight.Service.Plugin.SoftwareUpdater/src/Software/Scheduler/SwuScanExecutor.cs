/*
 * Acts as a scheduler job that starts a software-updater scan in the background. It is exported as
 * an ISchedulerExecutor and is identified by the executor id registered for SwuScan. CanExecute
 * reports whether automatic updates are enabled, and Execute asks the facade to start a scan.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Scheduler
{
    /// <summary>
    /// Scheduled job that starts a background scan.
    /// </summary>
    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    public class SwuScanExecutor : ISchedulerExecutor
    {
        readonly ILogger _logger = LoggerFactory.GetLogger<SwuScanExecutor>(Component.Service);

        private readonly IAutoUpdateStateController _autoUpdateStateController;
        /// <summary>
        /// Receives the scan request, marked with OperationSource.Background.
        /// </summary>
        private readonly ISoftwareUpdaterFacade _softwareUpdaterFacade;

        /// <summary>
        /// The id is looked up in Definitions.Executors under TaskExecutor.SwuScan each time this
        /// property is read.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.SwuScan];

        public SwuScanExecutor(
            IAutoUpdateStateController autoUpdateStateController,
            ISoftwareUpdaterFacade softwareUpdaterFacade)
        {
            _autoUpdateStateController = autoUpdateStateController;
            _softwareUpdaterFacade = softwareUpdaterFacade;
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
           // Scans run only while automatic updates are turned on.
           return _autoUpdateStateController.GetState().IsEnabled; 
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            // Returns true once the scan is requested; it does not wait for the scan's result.
            _softwareUpdaterFacade.StartScan(OperationSource.Background);
            _logger.Information("Software Updater Background Scan started");
            return true; 
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
           // Every job is accepted; the mode and arguments are not inspected.
           return true;
        }
    }
}
