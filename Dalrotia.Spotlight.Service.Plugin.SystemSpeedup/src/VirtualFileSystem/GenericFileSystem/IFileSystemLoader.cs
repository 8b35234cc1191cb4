using System;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    /// <summary>
    /// Reads the whole file tree of one drive into FileSystemData.
    /// </summary>
    public interface IFileSystemLoader
    {
        event Action<double> OnProgress;

        FileSystemData Load(DriveInfo drive);

        void Cancel();
    }
}
