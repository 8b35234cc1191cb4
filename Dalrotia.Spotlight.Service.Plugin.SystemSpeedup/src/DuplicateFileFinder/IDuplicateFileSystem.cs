using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    public interface IDuplicateFileSystem : IMultiDiskFileSystem
    {
        event EventHandler<IEnumerable<List<MultiDiskFileInfo>>> Completed;

        void DetectDuplicateFiles(long minFileSize);

        void DetectDuplicateFiles(IEnumerable<KnownFileType> types, bool ignoreSmallFiles);
    }
}
