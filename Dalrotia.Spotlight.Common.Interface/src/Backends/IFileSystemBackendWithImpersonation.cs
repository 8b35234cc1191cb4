namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    /// <summary>
    /// Existence checks run under another user's identity, where visibility can differ from the
    /// service account's.
    /// </summary>
    public interface IFileSystemBackendWithImpersonation
    {
        bool FileExists(string path);

        bool DirectoryExists(string directoryName);
    }
}
