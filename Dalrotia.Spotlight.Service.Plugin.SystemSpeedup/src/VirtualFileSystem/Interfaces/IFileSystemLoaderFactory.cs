using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    public interface IFileSystemLoaderFactory
    {
        event Action<double> OnProgress;

        FileSystemData Load(DriveInfo drive, bool forceGenericLoader = false);

        List<DriveInfo> GetAvailableDrives(IEnumerable<string> driveNames);

        void Cancel();
    }
}
