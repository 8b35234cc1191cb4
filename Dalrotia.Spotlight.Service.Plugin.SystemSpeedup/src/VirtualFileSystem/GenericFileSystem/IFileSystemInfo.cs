using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    /// <summary>
    /// A file or folder as the generic loader walks it.
    /// </summary>
    public interface IFileSystemInfo
    {
        string Name { get; }

        string FullName { get; }

        FileAttributes Attributes { get; }

        Dates Dates { get; }
    }
}
