/*
 * Builds the list of performance tiles, choosing for each tool either an integrated view reached
 * by in-app navigation or an external speedup app command. The choice depends on integration flags
 * in the product feature set and on whether the speedup app is installed. Tiles come out in a
 * fixed order: cleaner, boot or advanced tools, duplicates finder, battery saver. The cleaner and
 * duplicates finder are optional, the boot tile is always present, and the battery saver requires
 * the installed app.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles
{
    internal sealed class TilesFactory
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly ISpeedupApp _speedup;
        private readonly INavigationCommandFactory _navigationCommandFactory;
        private readonly ISpeedupCommandFactory _speedupCommandFactory;

        public TilesFactory(
            IReadOnlyProductFeatureSet featureSet,
            ISpeedupApp speedup,
            INavigationCommandFactory navigationCommandFactory,
            ISpeedupCommandFactory speedupCommandFactory)
        {
            _featureSet = featureSet;
            _speedup = speedup;
            _navigationCommandFactory = navigationCommandFactory;
            _speedupCommandFactory = speedupCommandFactory;
        }


        /// <summary>
        /// A lazy iterator: nothing runs until it is enumerated, and each enumeration rereads the
        /// feature set and IsInstalled and creates new tiles and commands. Example: with no
        /// integration flags and the app not installed, the cleaner and duplicates branches give
        /// Maybe.None, the battery saver is skipped, and only the StartupOptimizer tile is yielded.
        /// </summary>
        public IEnumerable<ITile> Create()
        {
            if (CreateCleanerTile().TryGetValue(out var cleanerTile))
            {
                yield return cleanerTile;
            }

            // Always yielded, because CreateBootOptimizerTile returns a tile in every case.
            yield return CreateBootOptimizerTile();

            if (CreateDuplicatesFinderTile().TryGetValue(out var duplicatesFinderTile))
            {
                yield return duplicatesFinderTile;
            }

            if (_speedup.IsInstalled)
            {
                yield return CreateBatterySaverTile();
            }
        }

        /// <summary>
        /// Integrated variant: navigates to the in-app optimizer view model instead of launching
        /// the external app.
        /// </summary>
        private ICommand Integrated() => _navigationCommandFactory.Create<OptimizerViewModel>();

        private ICommand External() => _speedupCommandFactory.Create("-PowerCleaner");

        private Maybe<ITile> CreateCleanerTile()
        {
            // The integrated cleaner takes priority over the external one. The explicit == true
            // comparison treats anything other than true as not enabled.
            if (_featureSet.Contains("IntegratedJunkCleaner") == true)
            {
                return CreateCleanerTile(Integrated());
            }

            // The external cleaner is used only when the integration flag is off and the speedup
            // app is installed; otherwise the tile is omitted.
            if (_speedup.IsInstalled)
            {
                return CreateCleanerTile(External());
            }

            return Maybe.None;
        }

        private ICommand IntegratedDuplicatesFinder() => _navigationCommandFactory.Create<DuplicateFileFinderViewModel>();

        private ICommand ExternalDuplicatesFinder() => _speedupCommandFactory.Create("-DuplicateFiles");

        private Maybe<ITile> CreateDuplicatesFinderTile()
        {
            // Same priority as the cleaner: integrated view first, then the external
            // "-DuplicateFiles" command if the app is installed, otherwise no tile.
            if (_featureSet.Contains("IntegratedDuplicateFileFinder") == true)
            {
                return CreateDuplicatesFinderTile(IntegratedDuplicatesFinder());
            }

            if (_speedup.IsInstalled)
            {
                return CreateDuplicatesFinderTile(ExternalDuplicatesFinder());
            }

            return Maybe.None;
        }

        private ITile CreateBootOptimizerTile()
        {
            // A missing or non-true IntegratedBootOptimizer flag gives the StartupOptimizer tile,
            // and a true flag gives AdvancedTools. Both tiles run the same "-BootOptimizer"
            // command and differ only in name and number.
            if (_featureSet.Contains("IntegratedBootOptimizer") != true)
            {
                return CreateStartupOptimizerTile();
            }

            return CreateAdvancedToolsTile();
        }

        /// <summary>
        /// Each tile factory passes its own fixed number: 10000, 20000, 30000, 50000 or 60000.
        /// </summary>
        private ITile CreateAdvancedToolsTile() =>
            new PerformanceFeatureTile("AdvancedTools", "AdvancedTools", 60000, _speedupCommandFactory.Create("-BootOptimizer"));

        private ITile CreateStartupOptimizerTile() =>
            new PerformanceFeatureTile("StartupOptimizer", "StartupOptimizer", 20000, _speedupCommandFactory.Create("-BootOptimizer"));

        private ITile CreateBatterySaverTile() =>
            new PerformanceFeatureTile("BatterySaver", "BatterySaver", 30000, _speedupCommandFactory.Create("-EnergyModes"));

        /// <summary>
        /// Returns a PerformanceFeatureTile as Maybe&lt;ITile&gt; through an implicit conversion,
        /// so the callers above can return either a tile or Maybe.None.
        /// </summary>
        private static Maybe<ITile> CreateCleanerTile(ICommand command) =>
            new PerformanceFeatureTile("Cleaner", "JunkCleaner", 10000, command);

        private static Maybe<ITile> CreateDuplicatesFinderTile(ICommand command) =>
            new PerformanceFeatureTile("DuplicateFilesFinder", "DuplicatesFinder", 50000, command);
    }
}
