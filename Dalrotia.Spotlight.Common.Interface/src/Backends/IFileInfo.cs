/*
 * Read-only file metadata: name, full path, size as Length, and last write and creation times.
 */
namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    using System;

    public interface IFileInfo
    {
        string Name { get; }

        string FullName { get; }

        long Length { get; }

        DateTime LastWriteTime { get; }

        DateTime CreationTime { get; }
    }
}
