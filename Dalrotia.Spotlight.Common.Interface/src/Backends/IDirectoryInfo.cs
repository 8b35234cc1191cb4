/*
 * Abstracts a directory: its name, full path, last write time, and its files as IFileInfo.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public interface IDirectoryInfo
    {
        string Name { get; }

        string FullName { get; }

        System.DateTime LastWriteTime { get; }

        IEnumerable<IFileInfo> EnumerateFiles();
    }
}
