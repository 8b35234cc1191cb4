/*
 * Quick action that starts a smart scan. Its title, description and button labels are fixed values
 * in behavior subjects, so each subscriber gets them at once and they never change. The error feed
 * stays false. Its command reports a button-click telemetry event and dispatches the scan command
 * by name through the app commands dispatcher.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions
{
	[ExportEx(typeof(IQuickAction))]
	internal class SmartScanQuickAction : IQuickAction
	{
		/// <summary>
		/// Serves both as the telemetry name and as the name of the dispatched command.
		/// </summary>
		private const string StartSmartScanCommandName = "StartSmartScanCommand";

		private readonly IAppCommandsDispatcher _appCommandsDispatcher;

		public IObservable<ILabel> TitleFeed { get; } =
			new BehaviorSubject<ILabel>(new Label("QuickActionSmartScan", "QuickActionSmartScanTitle"));

		public IObservable<ILabel> DescriptionFeed { get; } =
			new BehaviorSubject<ILabel>(new Label("SmartScanQuickActionDescription", "SmartScanQuickActionDescription"));

		public IObservable<ILabel> CommandFeed { get; } =
			new BehaviorSubject<ILabel>(new Label("SmartScanQuickActionButton", "SmartScanQuickActionButton"));

		public IObservable<bool> HasErrorFeed { get; } = new BehaviorSubject<bool>(false);

		public SmartScanQuickAction(IAppCommandsDispatcher appCommandsDispatcher, IDashboardTelemetry telemetry)
		{
			_appCommandsDispatcher = appCommandsDispatcher;

			// The tracked command gets the telemetry callback and the dispatch as separate
			// delegates.
			Command = TrackedCommand.CreateAsync(() => telemetry.ButtonClick(StartSmartScanCommandName), Execute);
		}

		public string Id => "SmartScan";

		public string IconId => "imgMagnifyingGlassSmartScan";

		public ICommand Command { get; }

		public bool IsExternal => false;

		private Task Execute()
		{
			// Sends the command with no argument and returns the dispatcher's task as it is.
			return _appCommandsDispatcher.DispatchAsync(StartSmartScanCommandName, null);
		}
	}
}
