namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    public interface IFileSystemItemFactory
    {
        IFileSystemItem Create(FileSystemRecord item, IFileSystemItemContainer fs);
    }
}
