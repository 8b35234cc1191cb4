/*
 * Supplies the localization keys for the excluded-folders section: title, description and
 * add-button text, plus an empty tooltip key.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Folders
{
    internal class FolderExclusionTextResources : IExclusionTextResources
    {
        public string TitleLocId => "SettingsVirusScansExclusionsExcludedFolders";

        public string DescriptionLocId => "SettingsVirusScansExclusionsExcludedFoldersDescription";

        public string ButtonTextLocId => "SettingsVirusScansExclusionsExcludeFolderButton";

        public string ToolTipTextLocId => string.Empty;
    }
}
