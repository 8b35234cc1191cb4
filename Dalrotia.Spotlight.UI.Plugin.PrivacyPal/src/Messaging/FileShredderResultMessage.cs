using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Messaging
{
    /// <summary>
    /// Represents a message class received from the file shredder result.
    /// </summary>
    public class FileShredderResultMessage
    {
        /// <summary>
        /// Gets or sets the deleted files and folders
        /// </summary>
        public List<string> DeletedFilesAndFolders { get; set; }

        /// <summary>
        /// Gets or sets the remaining files and folders
        /// </summary>
        public List<RemainingEntry> RemainingFilesAndFolders { get; set; }
    }
}
