/*
 * Represents one file or folder row in the shredder lists. It splits the full path into folder
 * location and name and, for results, records whether the item was deleted and why not. The
 * translated error text is recomputed on every read. A language-change subscription raises a
 * property change for it so bound views refresh, and Dispose removes that subscription.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    public sealed class ShredderItem : INotifyPropertyChanged, IDisposable
    {
        private readonly ITranslationManager _translationManager;

        public string Name { get; }
        public string Path { get; }
        public string Location { get; }
        public object Icon { get; }
        public bool Deleted { get; }

        public DeletionError Reason { get; }

        /// <summary>
        /// An Undefined reason yields an empty string. Any other reason becomes a translation key
        /// by appending its enum name to FileShredderDone.
        /// </summary>
        public string Error
        {
            get
            {
                if (Reason != DeletionError.Undefined)
                {
                    return _translationManager.Translate($"FileShredderDone{Reason}");
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ShredderItem(ITranslationManager translationManager, string path, string iconPath)
        {
            _translationManager = translationManager;
            _translationManager.LanguageChanged += OnLanguageChanged;
            Path = path;
            (string location, string name) = SplitPath(path);
            Location = location;
            Name = name;
            Icon = iconPath;
        }

        public ShredderItem(ITranslationManager translationManager, string path, bool deleted, string iconPath,
            DeletionError reason = DeletionError.Undefined) : this(translationManager, path, iconPath)
        {
            Deleted = deleted;
            Reason = reason;
        }

        public void Dispose()
        {
            _translationManager.LanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Error)));
        }

        /// <summary>
        /// Splits at the last backslash. For example, C:\Temp\a.txt has its backslash at index 7
        /// and gives C:\Temp and a.txt. C:\ has length 3, so it takes the other branch and gives an
        /// empty location and the name C:. A path without a backslash becomes the name unchanged.
        /// C:\Temp\ gives C:\Temp and an empty name.
        /// </summary>
        private static (string location, string name) SplitPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return (string.Empty, string.Empty);
            }
            var index = path.LastIndexOf('\\');
            return index > 0 && path.Length > index && path.Length > 3 ? (path.Substring(0, index), path.Substring(index + 1, path.Length - index - 1)) : (string.Empty, path.TrimEnd('\\'));
        }
    }
}
