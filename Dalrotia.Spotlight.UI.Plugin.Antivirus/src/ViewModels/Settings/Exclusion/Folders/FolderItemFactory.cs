/*
 * Turns a folder picked in the folder browser, or a path it is given, into a folder exclusion
 * item. The item holds the raw path, a middle-trimmed DOS path for display and the full DOS path
 * as its value.
 */
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Folders
{
    internal class FolderItemFactory : IExclusionItemFactory
    {
        private readonly IFolderBrowserDialogEx _folderBrowser;
        private readonly IFilePath _filePathHelper;

        public FolderItemFactory(IFolderBrowserDialogEx folderBrowser, IFilePath filePathHelper)
        {
            _folderBrowser = Guard.NotNull(folderBrowser, nameof(folderBrowser));
            _filePathHelper = Guard.NotNull(filePathHelper, nameof(filePathHelper));
        }

        public IExclusionItem CreateExclusionItem()
        {
            var showDialog = _folderBrowser.ShowDialog();
            // A cancelled browser returns null, which callers must skip. Unlike the file picker,
            // the result here is a plain bool and no dialog options are set first.
            if (!showDialog)
            {
                return null;
            }

            return CreateExclusionItem(_folderBrowser.FolderPath);
        }

        public IExclusionItem CreateExclusionItem(string path)
        {
            var displayPath = _filePathHelper.GetMiddleTrimmedDosPath(path);
            var value = _filePathHelper.GetDosPath(path);

            return new ExclusionItem(ItemType.Folder, path, displayPath, value);
        }
    }
}
