using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    /// <summary>
    /// One file type of the duplicate search, checked when its files are searched; the check is
    /// kept in the setting item the service stores.
    /// </summary>
    public class FileTypeItem : BindableBase
    {
        public FileTypeItem(FileTypeSelectionItem item, IImagePathProvider imagePathProvider)
        {
            Item = item;
            Icon = imagePathProvider.GetImagePath($"imgFileType{item.FileType}");
        }

        public FileTypeSelectionItem Item { get; }

        public string Icon { get; }

        public string Name => TranslationManager.Instance.Translate($"FileType{Item.FileType}Name");

        public string Description => TranslationManager.Instance.Translate($"FileType{Item.FileType}Description");

        public bool Selected
        {
            get => Item.IsChecked;
            set
            {
                if (Item.IsChecked != value)
                {
                    Item.IsChecked = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
