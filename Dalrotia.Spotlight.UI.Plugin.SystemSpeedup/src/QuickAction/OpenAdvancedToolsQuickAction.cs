/*
 * Dashboard quick action that opens the speedup app's boot optimizer through a command built with
 * the "-BootOptimizer" argument and paired with click telemetry. Its title, description and button
 * texts are fixed label pairs, each emitted once.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.QuickAction
{
    [ExportEx(typeof(IQuickAction), IfAlreadyExported.AppendNotKeyed)]
    internal class OpenAdvancedToolsQuickAction : IQuickAction
    {
        /// <summary>
        /// A BehaviorSubject seeded with false, so every subscriber immediately receives false;
        /// nothing in this class pushes another value.
        /// </summary>
        public IObservable<bool> HasErrorFeed { get; } = new BehaviorSubject<bool>(false);

        public OpenAdvancedToolsQuickAction(ISpeedupCommandFactory commandFactory, IDashboardTelemetry telemetry)
        {
            // The telemetry callback and the speedup command are combined into the one command the
            // dashboard binds to.
            Command = TrackedCommand.Create(() => telemetry.ButtonClick("OpenAdvancedToolsCommand"), commandFactory.Create("-BootOptimizer"));
        }

        public string Id => "AdvancedTools";

        /// <summary>
        /// Observable.Return emits a single label and completes; each read of the property builds a
        /// new observable.
        /// </summary>
        public IObservable<ILabel> TitleFeed => Observable.Return(new Label("QuickActionAdvancedTools", "QuickActionAdvancedToolsTitle"));

        public IObservable<ILabel> DescriptionFeed => Observable.Return(new Label("SpeedupDashboardAdvancedToolsDescription", "SpeedupDashboardAdvancedToolsDescription"));

        public IObservable<ILabel> CommandFeed => Observable.Return(new Label("SpeedupDashboardAdvancedToolsButton", "SpeedupDashboardAdvancedToolsButton"));

        public string IconId => "imgPerformanceAdvancedToolsTile";

        public System.Windows.Input.ICommand Command { get; }

        public bool IsExternal => true;
    }
}
