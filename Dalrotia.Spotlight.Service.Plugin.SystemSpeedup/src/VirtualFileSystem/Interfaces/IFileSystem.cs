using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    public interface IFileSystem
    {
        IFileSystemItem Root { get; }

        bool Load(DriveInfo drive, IFileSystemLoaderFactory fsLoaderFactory, IFileSystemItemFactory itemFactory);

        void CancelLoading();

        List<IFileSystemItem> FindFilesByExtension(string extension);
    }
}
