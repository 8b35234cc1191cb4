/*
 * Builds file-system items on request: each Create call wraps one FileSystemRecord, together with
 * the container it belongs to, in a new FileSystemItem.
 */
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class FileSystemItemFactory : IFileSystemItemFactory
    {
        #region IFileSystemItemFactory implementation

        public IFileSystemItem Create(FileSystemRecord item, IFileSystemItemContainer fs)
        {
            return new FileSystemItem(item, fs);
        }

        #endregion
    }
}
