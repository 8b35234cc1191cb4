/*
 * Builds the privacy tiles for the current product. Each tile's command either navigates to an
 * integrated view model or launches the external app with command-line arguments that include the
 * current UI language tag. Feature flags and the app's installed state decide which tiles appear
 * and which kind of command each one carries. CreateTiles is an iterator, so the language is read
 * and the tiles and commands are built only when the result is enumerated, and again on every
 * enumeration.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    internal sealed class PrivacyPalTilesFactory
    {
        private readonly IPrivacyPalApp _privacyPal;
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly ITranslationManager _translationManager;
        private readonly INavigationCommandFactory _navigationCommandFactory;
        private readonly IFactory<IPrivacyPalApp, string, IPrivacyPalCommand> _privacyPalCommandFactory;

        public PrivacyPalTilesFactory(IPrivacyPalApp privacyPal, IReadOnlyProductFeatureSet featureSet, ITranslationManager translationManager, INavigationCommandFactory navigationCommandFactory, IFactory<IPrivacyPalApp, string, IPrivacyPalCommand> privacyPalCommandFactory)
        {
            _privacyPal = privacyPal;
            _featureSet = featureSet;
            _translationManager = translationManager;
            _navigationCommandFactory = navigationCommandFactory;
            _privacyPalCommandFactory = privacyPalCommandFactory;
        }

        /// <summary>
        /// The cookie cleaner needs the installed app, while each of the other two appears when its
        /// feature flag is set or the app is installed. For example, with IntegratedFileShredder
        /// set and the app not installed, only the file shredder tile is yielded, and it navigates
        /// in-app.
        /// </summary>
        public IEnumerable<ITile> CreateTiles()
        {
            var language = _translationManager.CurrentLanguage.IetfLanguageTag;

            if (_privacyPal.IsInstalled)
            {
                yield return CreateCookieCleanerTile(language);
            }

            if (HasFeature("IntegratedFileShredder") || _privacyPal.IsInstalled)
            {
                yield return CreateFileShredderTile(language);
            }

            if (HasFeature("IntegratedPrivacySettings") || _privacyPal.IsInstalled)
            {
                yield return CreateWindowsPrivacySettingsTile(language);
            }
        }

        private ITile CreateCookieCleanerTile(string language) 
            => new CookieCleanerTile(CreatePrivacyPalCommand("-DigitalTraces -lang=" + language));

        private ITile CreateFileShredderTile(string language)
        {
            // The feature flag takes precedence over the installed app: when both hold, the tile
            // navigates to the integrated view instead of launching the app with -FileShredder.
            var command = HasFeature("IntegratedFileShredder")
                ? _navigationCommandFactory.Create<FileShredderViewModel>()
                : CreatePrivacyPalCommand("-FileShredder -lang=" + language);

            return new FileShredderTile(command);
        }

        private ITile CreateWindowsPrivacySettingsTile(string language)
        {
            var command = HasFeature("IntegratedPrivacySettings")
                ? _navigationCommandFactory.Create<PrivacyProfileViewModel>()
                : CreatePrivacyPalCommand("-PrivacyProfile -lang=" + language);

            return new WindowsPrivacySettingsTile(command);
        }

        /// <summary>
        /// Comparing with true means only an explicit true result counts as the feature being
        /// present.
        /// </summary>
        private bool HasFeature(string key) => _featureSet.Contains(key) == true;

        private IPrivacyPalCommand CreatePrivacyPalCommand(string arguments) 
            => _privacyPalCommandFactory.Create(_privacyPal, arguments);
    }
}
