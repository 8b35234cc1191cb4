/*
 * Stores folder exclusions through the ScanExceptions settings, adding and removing each item by
 * its DOS-path Value. Loading reads the same combined file-and-folder list that the file
 * repository uses and keeps only the paths that currently exist as directories.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Folders
{
    internal class FolderItemRepository : IExclusionItemRepository
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IExclusionItemFactory _exclusionItemFactory;
        private readonly ExclusionSettingsHelper _settingsHelper;

        public FolderItemRepository(ISettingsServiceClient settingsClient, IExclusionItemFactory exclusionItemFactory, IFileSystemBackend fileSystemBackend)
        {
            _settingsHelper = new ExclusionSettingsHelper(settingsClient);
            _fileSystemBackend = Guard.NotNull(fileSystemBackend, nameof(fileSystemBackend));
            _exclusionItemFactory = Guard.NotNull(exclusionItemFactory, nameof(exclusionItemFactory));
        }

        public bool AddItem(IExclusionItem item)
        {
            return _settingsHelper.SetSetting("ScanExceptions", "AddExcludedFolder", item.Value);
        }

        public IEnumerable<IExclusionItem> LoadItems()
        {
            // A path that is not an existing directory when loaded is left out of this list, but
            // LoadItems does not remove it from settings. ToList runs the checks and factory calls
            // once.
            var excludedFolders = _settingsHelper.LoadExcludedFilesAndFolders().Where(path => _fileSystemBackend.DirectoryExists(path)).Select(folderPath => _exclusionItemFactory.CreateExclusionItem(folderPath));

            return excludedFolders.ToList();
        }

        public bool RemoveItem(IExclusionItem item)
        {
            return _settingsHelper.SetSetting("ScanExceptions", "RemoveExcludedFolder", item.Value);
        }
    }
}
