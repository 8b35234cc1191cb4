namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    /// <summary>
    /// Provides basic locking mechanism for files
    /// </summary>
    public interface IFileLocker
    {
        /// <summary>
        /// Sets the read access.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>handle to be able to restore read write access</returns>
        IFileLockHandle SetReadAccess(string fileName);
    }
}
