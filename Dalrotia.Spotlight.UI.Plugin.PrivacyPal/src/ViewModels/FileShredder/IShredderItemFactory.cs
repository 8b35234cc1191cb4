using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    /// <summary>
    /// Represents a <see cref="ShredderItem"/> factory.
    /// </summary>
    public interface IShredderItemFactory
    {
        /// <summary>
        /// Creates the shredder item object based on the given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns><see cref="ShredderItem"/> object.</returns>
        ShredderItem Create(string path);

        /// <summary>
        /// Creates the shredder item object based on the given parameters.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="deleted">if set to <c>true</c> [deleted].</param>
        /// <param name="reason">The deletion reason.</param>
        /// <returns></returns>
        ShredderItem Create(string path, bool deleted, DeletionError reason = DeletionError.NotAttempted);
    }
}
