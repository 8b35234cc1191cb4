using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    /// <summary>
    /// A loaded file system whose items are fetched by id.
    /// </summary>
    public interface IFileSystemItemContainer
    {
        FileSystemData Data { get; }

        string RootDrive { get; }

        IEnumerable<int> AllItemIds { get; }

        IFileSystemItem Fetch(int id, IFileSystemItemFactory itemFactory = null);
    }
}
