/*
 * Supplies the localization keys for the excluded-files section: title, description and add-button
 * text, plus an empty tooltip key.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Files
{
    internal class FileExclusionTextResources : IExclusionTextResources
    {
        public string TitleLocId => "SettingsVirusScansExclusionsExcludedFiles";

        public string DescriptionLocId => "SettingsVirusScansExclusionsExcludedFilesDescription";

        public string ButtonTextLocId => "SettingsVirusScansExclusionsExcludeFileButton";

        public string ToolTipTextLocId => string.Empty;
    }
}
