/*
 * Creates shredder items for the selection and result lists. Each item gets the translation
 * manager it needs and an icon image path chosen from its path. A path that is an existing
 * directory gets the folder icon. Anything else gets a key built from its file type.
 */
using System.IO;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx(typeof(IShredderItemFactory))]
    internal class ShredderItemFactory : IShredderItemFactory
    {
        private readonly IImagePathProvider _imagePathProvider;
        private readonly ITranslationManager _translationManager;

        public ShredderItemFactory(IImagePathProvider imagePathProvider,  ITranslationManager translationManager)
        {
            _imagePathProvider = imagePathProvider;
            _translationManager = translationManager;
        }

        public ShredderItem Create(string path)
        {
            return new ShredderItem(_translationManager, path, GetIcon(path));
        }

        public ShredderItem Create(string path, bool deleted, DeletionError reason = DeletionError.Undefined)
        {
            return new ShredderItem(_translationManager, path, deleted, GetIcon(path), reason);
        }

        private string GetIcon(string path)
        {
            return _imagePathProvider.GetImagePath(GetIconKey(path));
        }

        private static string GetIconKey(string path)
        {
            return Directory.Exists(path) ? "imgFtFolder" : GetFileIconKey(path);
        }

        /// <summary>
        /// The key is imgFt followed by the file type's text. A folder path that no longer exists
        /// fails the Directory.Exists check above and falls through to this file-type key.
        /// </summary>
        private static string GetFileIconKey(string path)
        {
            var type = FileUtils.GetFileType(path);
            return $"imgFt{type}";
        }
    }
}
