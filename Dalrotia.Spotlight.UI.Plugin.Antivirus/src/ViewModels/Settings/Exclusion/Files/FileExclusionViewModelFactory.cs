/*
 * Registered with DryIoc under the key File as an exclusion view model factory, it builds the
 * file-specific pieces once and hands them to every ExclusionViewModel it creates. The constructor
 * wires a FileItemFactory, which combines the open-file dialog and the path helper, into a
 * FileItemRepository. As a result, items loaded from settings and items the user picks are built
 * the same way. Each CreateExclusionViewModel call returns a new view model that shares that
 * factory, repository and text resources.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Files
{
    [ExportEx("File", typeof(IExclusionViewModelFactory))]
    internal class FileExclusionViewModelFactory : IExclusionViewModelFactory
    {
        private readonly ITranslationManager _translationManager;
        private readonly IExclusionItemRepository _exclusionItemRepository;
        private readonly IExclusionItemFactory _exclusionItemFactory;
        private readonly IExclusionTextResources _fileExclusionResources = new FileExclusionTextResources();

        public FileExclusionViewModelFactory(ITranslationManager translationManager, ISettingsServiceClient settingsServiceClient, IOpenFileDialog openFileDialog, IFileSystemBackend fileSystemBackend, IFilePath filePathHelper)
        {
            _translationManager = Guard.NotNull(translationManager, nameof(translationManager));
            _exclusionItemFactory = new FileItemFactory(openFileDialog, filePathHelper);
            _exclusionItemRepository = new FileItemRepository(settingsServiceClient, _exclusionItemFactory, fileSystemBackend);
        }

        public IExclusionViewModel CreateExclusionViewModel()
        {
            return new ExclusionViewModel(_translationManager, _exclusionItemFactory, _exclusionItemRepository, _fileExclusionResources);
        }
    }
}
