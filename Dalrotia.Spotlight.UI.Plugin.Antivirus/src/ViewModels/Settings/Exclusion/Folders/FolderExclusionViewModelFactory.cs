/*
 * Registered with DryIoc under the key Folder as an exclusion view model factory, it builds the
 * folder-specific pieces once. The constructor wires a FolderItemFactory, which combines the
 * folder browser and the path helper, into a FolderItemRepository. Folders loaded from settings
 * and folders the user browses to therefore become items the same way. Each
 * CreateExclusionViewModel call returns a new ExclusionViewModel that shares this factory,
 * repository and the folder text resources.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Folders
{
    [ExportEx("Folder", typeof(IExclusionViewModelFactory))]
    internal class FolderExclusionViewModelFactory : IExclusionViewModelFactory
    {
        private readonly ITranslationManager _translationManager;
        private readonly IExclusionItemRepository _exclusionItemRepository;
        private readonly IExclusionItemFactory _exclusionItemFactory;
        private readonly IExclusionTextResources _folderExclusionTextResources = new FolderExclusionTextResources();

        public FolderExclusionViewModelFactory(ITranslationManager translationManager, ISettingsServiceClient settingsServiceClient, IFolderBrowserDialogEx folderBrowser, IFileSystemBackend fileSystemBackend, IFilePath filePathHelper)
        {
            _translationManager = Guard.NotNull(translationManager, nameof(translationManager));
            _exclusionItemFactory = new FolderItemFactory(folderBrowser, filePathHelper);
            _exclusionItemRepository = new FolderItemRepository(settingsServiceClient, _exclusionItemFactory, fileSystemBackend);
        }

        public IExclusionViewModel CreateExclusionViewModel()
        {
            return new ExclusionViewModel(_translationManager, _exclusionItemFactory, _exclusionItemRepository, _folderExclusionTextResources);
        }
    }
}
