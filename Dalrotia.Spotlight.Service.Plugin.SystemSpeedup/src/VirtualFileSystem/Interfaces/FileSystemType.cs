namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    public enum FileSystemType
    {
        Unknown,
        Generic,
        NTFS
    }
}
