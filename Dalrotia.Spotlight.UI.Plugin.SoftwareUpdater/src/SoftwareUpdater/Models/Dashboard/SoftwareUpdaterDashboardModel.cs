/*
 * Backs the dashboard tile's scan button with one command, built in the constructor, that pairs a
 * telemetry click record with dispatching the app command named FindOutdatedAppsCommand, the same
 * name the quick action issues.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Dashboard
{
    /// <summary>
    /// Model for SoftwareUpdater Tile in Dashboard.
    /// </summary>
    [ExportEx(typeof(ISoftwareUpdaterDashboardModel), IfAlreadyExported = IfAlreadyExported.Keep)]
    internal sealed class SoftwareUpdaterDashboardModel : ISoftwareUpdaterDashboardModel
    {
        /// <summary>
        /// Used both as the telemetry button label and as the app command name handed to the
        /// dispatcher.
        /// </summary>
        private const string FindOutdatedAppsCommandName = "FindOutdatedAppsCommand";

        private readonly IAppCommandsDispatcher _commandDispatcher;

        public SoftwareUpdaterDashboardModel(IAppCommandsDispatcher commandDispatcher, IDashboardTelemetry telemetry)
        {
            _commandDispatcher = commandDispatcher;
            // The telemetry lambda captures the constructor parameter, so no field is kept for it.
            var runScanCommand = TrackedCommand.CreateAsync(() => telemetry.ButtonClick(FindOutdatedAppsCommandName), RunScan);
            RunScanCommand = runScanCommand;
        }

        public ICommand RunScanCommand { get; }

        private Task RunScan()
        {
            return _commandDispatcher.DispatchAsync(FindOutdatedAppsCommandName);
        }
    }
}
