namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    public interface IDuplicateFileHash
    {
        int ClusterSize { get; }

        int GetFileHash(string fileName, long start, long size);
    }
}
