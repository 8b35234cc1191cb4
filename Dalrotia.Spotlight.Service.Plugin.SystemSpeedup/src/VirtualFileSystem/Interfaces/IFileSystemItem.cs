using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    /// <summary>
    /// A file or folder of a loaded file system.
    /// </summary>
    public interface IFileSystemItem
    {
        int Id { get; }

        int Parent { get; }

        string Name { get; }

        string Path { get; }

        string FullName { get; }

        List<string> FullNameParts { get; }

        bool IsDirectory { get; }

        long Size { get; }

        long FullSize { get; }

        FileAttributes Attributes { get; }

        DateTime Modified { get; }

        bool IsInAnyHiddenOrSystemDirectory { get; }

        IEnumerable<IFileSystemItem> SubItems { get; }

        List<IFileSystemItem> RecursiveSubItems { get; }

        List<IFileSystemItem> RecursiveSubFolders { get; }

        List<IFileSystemItem> GetSubFolders();

        List<IFileSystemItem> FindSubFolders(string nameWithWildcards);

        List<IFileSystemItem> GetFiles();

        IFileSystemItem SubFolder(string childName);

        IFileSystemItem File(string fileName);

        bool IsChildQuick(IFileSystemItem parent);

        FileSystemInfo WinApiFileSystemInfo { get; }
    }
}
