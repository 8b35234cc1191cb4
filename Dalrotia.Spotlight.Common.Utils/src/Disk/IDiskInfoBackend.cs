using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Disk
{
    /// <summary>
    /// IDiskInfoBackend
    /// </summary>
    public interface IDiskInfoBackend
    {
        /// <summary>
        /// Determines whether [is SSD] [the specified drive letter].
        /// </summary>
        /// <param name="driveLetter">The drive letter.</param>
        /// <returns>
        ///   <c>true</c> if [is SSD] [the specified drive letter]; otherwise, <c>false</c>.
        /// </returns>
        bool IsSsd(char driveLetter);

        /// <summary>
        /// Selects the unique drives.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns>
        /// all unique drives
        /// </returns>
        IEnumerable<string> SelectUniqueDrives(List<string> files);

        /// <summary>
        /// Selects the unique SSD drives.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns>
        /// all unique ssd drives
        /// </returns>
        IEnumerable<char> SelectUniqueSSDDrives(List<string> files);

        /// <summary>
        /// Selects the page file drives.
        /// </summary>
        /// <returns>
        /// all page file drives
        /// </returns>
        IEnumerable<char> SelectPageFileDrives();
    }
}
