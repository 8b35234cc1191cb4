namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    /// <summary>
    /// One file or folder of a loaded file system: its id (the index into every list of
    /// FileSystemData), the index of its name in Names, and the id of its parent folder.
    /// </summary>
    public struct FileSystemRecord
    {
        public int Id { get; set; }
        public int Name { get; set; }
        public int Parent { get; set; }
    }
}
