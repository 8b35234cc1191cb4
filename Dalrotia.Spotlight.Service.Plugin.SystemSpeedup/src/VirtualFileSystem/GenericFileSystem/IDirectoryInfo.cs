using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    public interface IDirectoryInfo : IFileSystemInfo
    {
        IEnumerable<IFileSystemInfo> SubItems { get; }
    }
}
