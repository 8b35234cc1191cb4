/*
 * Exposes four fields of a System.Diagnostics.FileVersionInfo through IFileVersionInfo, with each
 * property reading from the wrapped instance on every access.
 */
namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    using System.Diagnostics;
    using Dalrotia.Spotlight.Common.Interface;

    public class FileVersionInfoWrapper : IFileVersionInfo
    {
        private readonly FileVersionInfo _fileVersionInfo;

        public FileVersionInfoWrapper(FileVersionInfo fileVersionInfo)
        {
            // There is no null check, so a null argument is accepted here and each property then
            // throws NullReferenceException.
            _fileVersionInfo = fileVersionInfo;
        }

        public string ProductName => _fileVersionInfo.ProductName;

        public string ProductVersion => _fileVersionInfo.ProductVersion;

        public string FileVersion => _fileVersionInfo.FileVersion;

        public string FileDescription => _fileVersionInfo.FileDescription;
    }
}
