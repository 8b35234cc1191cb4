using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// What the parser read from the last file record; valid until the next record is parsed.
    /// </summary>
    internal interface IMftFileRecordTemporaryDataReader
    {
        FileAttributes Attributes { get; }
        bool IsDirectory { get; }
        IEnumerable<FileEntry> FileEntries { get; }
        Dates Dates { get; }
        bool IsDeleted { get; }
        ulong DataSize { get; }
    }
}
