using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    /// <summary>
    /// The loaded file systems of several drives, items fetched by drive and id.
    /// </summary>
    public interface IMultiDiskFileSystem
    {
        event Action<double> OnProgress;

        IFileSystemItem Fetch(string diskName, int id);

        bool Load(IEnumerable<string> driveNames, IFileSystemLoaderFactory fsLoaderFactory, IFileSystemItemFactory itemFactory);
    }
}
