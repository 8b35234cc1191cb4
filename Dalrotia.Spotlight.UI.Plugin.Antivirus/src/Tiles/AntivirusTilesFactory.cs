/*
 * Builds the antivirus tiles for the UI. When the antivirus feature is available it produces the
 * scan, status and quarantine tiles in that order; otherwise it produces only the install tile.
 * Each of the three tiles is wired either to in-app navigation to a view model or to an external
 * command that posts a request through the ACP client, chosen per tile by a product feature key. A
 * fresh builder is created for each external command, since the builder keeps its settings in
 * mutable fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles
{
    internal sealed class AntivirusTilesFactory
    {
        private readonly IAntivirusFeature _feature;
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly INavigationCommandFactory _navigationCommandFactory;
        /// <summary>
        /// These are factories rather than instances: each Create call yields a new builder or
        /// command, so settings from one tile never carry into another.
        /// </summary>
        private readonly IFactory<IOpenExternalAvCommandBuilder> _externalAvCommandBuilderFactory;
        private readonly IFactory<IInstallAntivirusCommand> _installAvCommandFactory;

        public AntivirusTilesFactory(
            IAntivirusFeature feature,
            IReadOnlyProductFeatureSet featureSet,
            INavigationCommandFactory navigationCommandFactory,
            IFactory<IOpenExternalAvCommandBuilder> externalAvCommandBuilderFactory,
            IFactory<IInstallAntivirusCommand> installAvCommandFactory)
        {
            _feature = feature;
            _featureSet = featureSet;
            _navigationCommandFactory = navigationCommandFactory;
            _externalAvCommandBuilderFactory = externalAvCommandBuilderFactory;
            _installAvCommandFactory = installAvCommandFactory;
        }

        public IEnumerable<ITile> CreateTiles()
        {
            // Tiles and their commands are created anew on every call; nothing is cached here.
            return _feature.IsAvailable ? new[] { CreateScanTile(), CreateStatusTile(), CreateQuarantineTile() } : new[] { CreateInstallAvTile() };
        }

        private ITile CreateInstallAvTile()
        {
            return new InstallAntivirusTile(_installAvCommandFactory.Create());
        }

        private ITile CreateScanTile()
        {
            // The local functions run only for the branch chosen below, so the command for the
            // other branch is never built.
            ITile Integrated()
            {
                return new AntivirusScanTile(
                    _navigationCommandFactory.Create<ScannerProxyViewModel>(),
                    "AntivirusScan");
            }

            ITile External()
            {
                // Triggers a scan through a POST to /scheduler-jobs and treats 200 OK as success.
                // Any other status is only logged as warnings.
                return new AntivirusScanTile(
                    _externalAvCommandBuilderFactory.Create()
                                                    .WithLogMessage("Start full Antivirus scan via ACP")
                                                    .WithScanRequestFactory()
                                                    .WithSuccessOn(HttpStatusCode.OK)
                                                    .Build(),
                    "ExternalAvScan");
            }

            // A missing feature key, or a null answer from the feature set, falls to the external
            // ACP path because HasFeature maps null to false.
            return HasFeature("IntegratedAntivirusScans") ? Integrated() : External();
        }

        private ITile CreateStatusTile()
        {
            ITile Integrated()
            {
                return new AntivirusStatusTile(
                    _navigationCommandFactory.Create<StatusViewModel>(),
                    "AntivirusStatus");
            }

            ITile External()
            {
                // Opens the external UI at "#/status"; success here is 201 Created, unlike the
                // scan tile's 200 OK.
                return new AntivirusStatusTile(
                    _externalAvCommandBuilderFactory.Create()
                                                    .WithLogMessage("Open Antivirus Status")
                                                    .WithUiRequestFactory("#/status")
                                                    .WithSuccessOn(HttpStatusCode.Created)
                                                    .Build(),
                    "ExternalAvStatus");
            }

            return HasFeature("IntegratedAntivirusStatus") ? Integrated() : External();
        }

        private ITile CreateQuarantineTile()
        {
            // The same integrated-or-external choice as the other tiles, written as a conditional
            // expression because AntivirusQuarantineTile takes only the command and no tile name.
            var command = HasFeature("IntegratedAntivirusQuarantine")
                              ? _navigationCommandFactory.Create<QuarantineProxyViewModel>()
                              : _externalAvCommandBuilderFactory.Create()
                                                                .WithLogMessage("Open Antivirus Quarantine")
                                                                .WithUiRequestFactory("#/quarantine")
                                                                .WithSuccessOn(HttpStatusCode.Created)
                                                                .Build();

            return new AntivirusQuarantineTile(command);
        }

        private bool HasFeature(string key)
        {
            // Contains returns a nullable bool, and null is treated the same as the feature being
            // absent.
            return _featureSet.Contains(key) ?? false;
        }
    }
}
