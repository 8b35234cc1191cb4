using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// An NTFS volume opened for raw reading and its geometry.
    /// </summary>
    internal interface IDiskInfo
    {
        SafeFileHandle Handle { get; }
        uint BytesPerCluster { get; }
        uint BytesPerFileRecord { get; }
        ulong MftStartLCN { get; }
        ulong TotalClusterCount { get; }
    }
}
