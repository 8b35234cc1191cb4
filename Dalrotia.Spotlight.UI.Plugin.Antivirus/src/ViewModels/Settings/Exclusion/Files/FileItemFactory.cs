/*
 * Turns a file chosen in a single-select open-file dialog, or a path it is given, into a file
 * exclusion item. The item keeps the raw path, a middle-trimmed DOS path for display and the full
 * DOS path as its value, which is what the repository writes to settings.
 */
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Files
{
    internal class FileItemFactory : IExclusionItemFactory
    {
        private readonly IOpenFileDialog _openFileDialog;
        private readonly IFilePath _filePathHelper;

        public FileItemFactory(IOpenFileDialog openFileDialog, IFilePath filePathHelper)
        {
            _openFileDialog = Guard.NotNull(openFileDialog, nameof(openFileDialog));
            _filePathHelper = Guard.NotNull(filePathHelper, nameof(filePathHelper));
        }

        public IExclusionItem CreateExclusionItem()
        {
            // The options are set on every call, so any other configuration of the injected dialog
            // is overridden before it opens.
            _openFileDialog.KeepLastPath = true;
            _openFileDialog.MultiSelect = false;
            _openFileDialog.Filter = "(*.*)|*.*";

            var showDialog = _openFileDialog.ShowDialog();
            // A null result is treated like a cancel. Callers get null and must skip it.
            if (showDialog != true)
            {
                return null;
            }

            return CreateExclusionItem(_openFileDialog.FileName);
        }

        public IExclusionItem CreateExclusionItem(string path)
        {
            var displayPath = _filePathHelper.GetMiddleTrimmedDosPath(path);
            var value = _filePathHelper.GetDosPath(path);

            return new ExclusionItem(ItemType.File, path, displayPath, value);
        }
    }
}
