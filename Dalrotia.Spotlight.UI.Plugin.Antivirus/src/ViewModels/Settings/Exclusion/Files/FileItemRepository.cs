/*
 * Stores file exclusions through the ScanExceptions settings, adding and removing each item by its
 * DOS-path Value. Loading reads the combined list of excluded files and folders, keeps the entries
 * that are not existing directories, and rebuilds each one through the item factory.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Files
{
    internal class FileItemRepository : IExclusionItemRepository
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IExclusionItemFactory _exclusionItemFactory;
        private readonly ExclusionSettingsHelper _settingsHelper;

        public FileItemRepository(ISettingsServiceClient settingsClient, IExclusionItemFactory exclusionItemFactory, IFileSystemBackend fileSystemBackend)
        {
            _settingsHelper = new ExclusionSettingsHelper(settingsClient);
            _fileSystemBackend = Guard.NotNull(fileSystemBackend, nameof(fileSystemBackend));
            _exclusionItemFactory = Guard.NotNull(exclusionItemFactory, nameof(exclusionItemFactory));
        }

        public bool AddItem(IExclusionItem item)
        {
            // Returns the helper's success flag. The item must already carry the DOS-path Value
            // that the factory builds.
            return _settingsHelper.SetSetting("ScanExceptions", "AddExcludedFile", item.Value);
        }

        public IEnumerable<IExclusionItem> LoadItems()
        {
            // Any path that is not an existing directory is treated as a file, including a path
            // that no longer exists. ToList runs the directory checks and factory calls once,
            // here, rather than on every enumeration.
            var excludedFolders = _settingsHelper.LoadExcludedFilesAndFolders().Where(path =>_fileSystemBackend.DirectoryExists(path) == false).Select(filePath => _exclusionItemFactory.CreateExclusionItem(filePath));

            return excludedFolders.ToList();
        }

        public bool RemoveItem(IExclusionItem item)
        {
            return _settingsHelper.SetSetting("ScanExceptions", "RemoveExcludedFile", item.Value);
        }
    }
}
