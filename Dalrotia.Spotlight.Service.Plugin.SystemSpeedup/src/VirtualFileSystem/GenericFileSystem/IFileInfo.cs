namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    public interface IFileInfo : IFileSystemInfo
    {
        long Size { get; }
    }
}
