/*
 * Dashboard quick action that opens the driver updater by dispatching an app command. Its title,
 * description, button label and error state are fixed values exposed as observable feeds. A click
 * records a telemetry event under the command name, then dispatches that same command.
 */
using System;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx(typeof(IQuickAction))]
    internal class FindOutdatedDriversQuickAction : IQuickAction
    {
        /// <summary>
        /// Serves both as the telemetry button ID and as the dispatched command name.
        /// </summary>
        private const string FindOutdatedDriversCommandName = "FindOutdatedDriversCommand";
        private readonly IAppCommandsDispatcher _appCommandDispatcher;

        /// <summary>
        /// BehaviorSubject replays its current value to each new subscriber, so subscribers that
        /// join late still get the label; nothing here changes it.
        /// </summary>
        public IObservable<ILabel> TitleFeed { get; } = new BehaviorSubject<ILabel>(
            new Label("QuickActionDriverUpdater", "QuickActionDriverUpdaterTitle", null));

        public IObservable<ILabel> DescriptionFeed { get; } = new BehaviorSubject<ILabel>(
            new Label("DriverUpdaterQuickActionDescription", "DriverUpdaterQuickActionDescription", "QuickActionDriverUpdaterTooltip"));

        public IObservable<ILabel> CommandFeed { get; } = new BehaviorSubject<ILabel>(
            new Label("DriverUpdaterQuickActionButton", "DriverUpdaterQuickActionButton", null));

        /// <summary>
        /// Never set to true in this class.
        /// </summary>
        public IObservable<bool> HasErrorFeed { get; } = new BehaviorSubject<bool>(false);

        public FindOutdatedDriversQuickAction(
            IAppCommandsDispatcher appCommandDispatcher,
            IDashboardTelemetry telemetry)
        {
            _appCommandDispatcher = appCommandDispatcher;

            // Ties the telemetry callback to the asynchronous Execute in a single command.
            Command = TrackedCommand.CreateAsync(
                () => telemetry.ButtonClick(FindOutdatedDriversCommandName),
                Execute);
        }

        public string Id => "DriverUpdater";
        public string IconId => "imgFindOutdatedDrivers";
        public System.Windows.Input.ICommand Command { get; }
        public bool IsExternal => false;

        /// <summary>
        /// Dispatches the command with a null argument.
        /// </summary>
        private System.Threading.Tasks.Task Execute() => _appCommandDispatcher.DispatchAsync(FindOutdatedDriversCommandName, null);
    }
}
