/*
 * Dashboard quick action that opens the speedup app's duplicate file finder with the
 * "-DuplicateFiles" argument and reports each click to telemetry under its own button name. It
 * mirrors the advanced tools action, with fixed label pairs and an error feed that starts out
 * false.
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
    internal sealed class OpenDuplicateFinderQuickAction : IQuickAction
    {
        /// <summary>
        /// Seeded with false, so subscribers receive false at once; this class never pushes another
        /// value.
        /// </summary>
        public IObservable<bool> HasErrorFeed { get; } = new BehaviorSubject<bool>(false);

        public OpenDuplicateFinderQuickAction(ISpeedupCommandFactory commandFactory, IDashboardTelemetry telemetry)
        {
            // The command string matches the one TilesFactory uses for its external duplicates
            // finder tile, so both entry points open the same tool.
            Command = TrackedCommand.Create(() => telemetry.ButtonClick("OpenDuplicateFinderCommand"), commandFactory.Create("-DuplicateFiles"));
        }

        public string Id => "DuplicateFinder";

        public IObservable<ILabel> TitleFeed =>
            Observable.Return(new Label("QuickActionDuplicateFinder", "QuickActionDuplicateFinderTitle"));

        public IObservable<ILabel> DescriptionFeed => Observable.Return(new Label("SpeedupDashboardDuplicateFinderDescription", "SpeedupDashboardDuplicateFinderDescription"));

        public IObservable<ILabel> CommandFeed => Observable.Return(new Label("SpeedupDashboardDuplicateFinderButton", "SpeedupDashboardDuplicateFinderButton"));

        public string IconId => "imgPerformanceDuplicateFilesFinderTile";

        public System.Windows.Input.ICommand Command { get;  }

        public bool IsExternal => true;
    }
}
