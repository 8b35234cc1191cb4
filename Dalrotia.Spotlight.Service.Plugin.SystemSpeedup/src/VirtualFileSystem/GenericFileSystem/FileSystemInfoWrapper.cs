/*
 * Adapts a System.IO FileSystemInfo to the plugin's file, directory and generic item interfaces,
 * so one type serves files and directories alike. Type-specific members fall back to neutral
 * values: files report their length and directories report 0. Only directories yield sub-items,
 * and each of those is wrapped in turn. Timestamp reads are guarded, so a failing entry logs a
 * warning instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    public class FileSystemInfoWrapper : IFileInfo, IFileSystemInfo, IDirectoryInfo

    {
        private readonly FileSystemInfo _info;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileSystemInfoWrapper>(Component.SystemSpeedup);

        public FileSystemInfoWrapper(FileSystemInfo info)
        {
            _info = info;
        }

        public FileAttributes Attributes => _info.Attributes;

        public Dates Dates
        {
            get
            {
                var dates = new Dates
                {
                    Accessed = GetDateProperty(file => file.LastAccessTime, nameof(FileSystemInfo.LastAccessTime)),
                    Modified = GetDateProperty(file => file.LastWriteTime,  nameof(FileSystemInfo.LastWriteTime)),
                    Created  = GetDateProperty(file => file.CreationTime,   nameof(FileSystemInfo.CreationTime))
                };
                return dates;
            }
        }

        private DateTime GetDateProperty(Func<FileSystemInfo, DateTime> getter, string propName)
        {
            try
            {
                // If a date getter throws, that field gets DateTime.MinValue and the other two
                // dates are still tried.
                return getter(_info);
            }
            catch
            {
                _logger.Warning("Bad {PropName} {FullName}", propName, FullName);
                return DateTime.MinValue;
            }
        }

        public string Name => _info.Name;

        public string FullName => _info.FullName;

        public long Size => (_info as FileInfo)?.Length ?? 0;

        public IEnumerable<IFileSystemInfo> SubItems
        {
            get
            {
                if (_info is DirectoryInfo di)
                {
                    // The sequence is lazy, so access or path errors surface only while it is
                    // enumerated. GenericPartition.ProcessDirectoryInfos does that enumeration
                    // inside its try block through ToList.
                    return di.EnumerateFileSystemInfos().Select(i => new FileSystemInfoWrapper(i));
                }

                _logger.Warning("Wrong item type {Name} (expected DirectoryInfo", _info.GetType().Name);
                return new List<IFileSystemInfo>();
            }
        }
    }
}
