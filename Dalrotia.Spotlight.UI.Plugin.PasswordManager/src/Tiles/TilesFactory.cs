/*
 * Creates the password manager plugin's tiles on request. The password manager tile is added only
 * when Internet Explorer embedding is enabled. The identity assistant tile is added only when the
 * identity assistant logic reports availability. Either tile, both or neither may be returned,
 * always in that order. Each tile gets the command from one Create call on its factory.
 */
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    internal sealed class TilesFactory
    {
        private readonly IFactory<IOpenIdentityAssistantCommand> _openIdentityAssistantCommandFactory;
        private readonly IInternetExplorerInfo _internetExplorerInfo;
        private readonly IIdentityAssistantLogic _identityAssistantLogic;
        private readonly IOpenPasswordManagerCommandFactory _openPasswordManagerCommandFactory;

        public TilesFactory(IOpenPasswordManagerCommandFactory openPasswordManagerCommandFactory, IFactory<IOpenIdentityAssistantCommand> openIdentityAssistantCommandFactory,
            IInternetExplorerInfo internetExplorerInfo, IIdentityAssistantLogic identityAssistantLogic)
        {
            _openIdentityAssistantCommandFactory = openIdentityAssistantCommandFactory;
            _internetExplorerInfo = internetExplorerInfo;
            _identityAssistantLogic = identityAssistantLogic;
            _openPasswordManagerCommandFactory = openPasswordManagerCommandFactory;
        }

        public IEnumerable<ITile> CreateTiles()
        {
            // A new list is built on every call, so both conditions are checked again each time
            // CreateTiles runs.
            var tiles = new List<ITile>();

            if (_internetExplorerInfo.IsEmbeddingEnabled)
            {
                tiles.Add(CreatePasswordManagerTile());
            }

            // IsAvailable checks the IntegratedIdentityAssistant feature and, if that feature is
            // present, calls the identity assistant service.
            if (_identityAssistantLogic.IsAvailable())
            {
                tiles.Add(CreateIdentityAssistantTile());
            }

            return tiles;
        }

        private ITile CreatePasswordManagerTile()
        {
            return new PasswordManagerTile(_openPasswordManagerCommandFactory.Create());
        }

        private ITile CreateIdentityAssistantTile()
        {
            // Each identity assistant tile gets its own command from the factory instead of a
            // shared instance.
            return new IdentityAssistantTile(_openIdentityAssistantCommandFactory.Create());
        }
    }
}
