/*
 * Builds the plugin's two tiles: the software updater tile, whose command comes from the open
 * command factory, and the driver updater tile, whose command navigates to DriverUpdaterViewModel.
 * The module resolves this class as a singleton and calls CreateTiles during initialization.
 */
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles
{
    internal sealed class TilesFactory
    {
        private readonly IFactory<IOpenIntegratedSwuCommand> _integratedSwuCommandFactory;
        private readonly INavigationCommandFactory _navigationCommandFactory;

        public TilesFactory(
            IFactory<IOpenIntegratedSwuCommand> integratedSwuCommandFactory,
            INavigationCommandFactory navigationCommandFactory)
        {
            _integratedSwuCommandFactory = integratedSwuCommandFactory;
            _navigationCommandFactory = navigationCommandFactory;
        }

        public IEnumerable<ITile> CreateTiles()
        {
            // Each call builds a new array, with the software updater tile first.
            return new ITile[]
            {
                CreateSoftwareUpdaterTile(),
                CreateDriverUpdaterTile()
            };
        }

        private ITile CreateSoftwareUpdaterTile()
        {
            var command = _integratedSwuCommandFactory.Create();
            return new SoftwareUpdaterTile(command);
        }

        private ITile CreateDriverUpdaterTile()
        {
            var command = _navigationCommandFactory.Create<DriverUpdaterViewModel>();
            return new DriverUpdaterTile(command);
        }
    }
}
