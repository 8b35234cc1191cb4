/*
 * Exposes one command that starts an optimizer scan. The command is built so that each use reports
 * a button click to the dashboard telemetry and runs RunScan, which passes the same command name
 * to the app command dispatcher and returns its task.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels
{
    [ExportEx(typeof(ISpeedupDashboardModel))]
    internal sealed class SpeedupDashboardModel : ISpeedupDashboardModel
    {
        /// <summary>
        /// This one string is both the telemetry button label and the dispatched command name, so
        /// changing it affects both.
        /// </summary>
        private const string StartOptimizerScanCommandName = "StartOptimizerScanCommand";
        private readonly IAppCommandsDispatcher _commandDispatcher;

        public SpeedupDashboardModel(IAppCommandsDispatcher commandDispatcher, IDashboardTelemetry telemetry)
        {
            _commandDispatcher = commandDispatcher;

            RunScanCommand = TrackedCommand.CreateAsync(() =>  telemetry.ButtonClick(StartOptimizerScanCommandName), RunScan);
        }

        public ICommand RunScanCommand { get; }

        private Task RunScan()
        {
            return _commandDispatcher.DispatchAsync(StartOptimizerScanCommandName);
        }
    }
}
