/*
 * Gives a file path inside a fresh temporary directory created for each instance. Dispose deletes
 * the file and then the directory, the file first so the directory is empty when it is removed.
 * The constructor creates only the directory, never the file.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public class TemporaryFile : IDisposable
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly string _directory;

        public string FileName { get; }

        public TemporaryFile(IFileSystemBackend fileSystemBackend, string fileName)
        {
            _fileSystemBackend = fileSystemBackend;
            _directory = _fileSystemBackend.CreateTemporaryDirectory();
            FileName = Path.Combine(_directory, fileName);
        }

        public void Dispose()
        {
            _fileSystemBackend.DeleteFile(FileName);
            _fileSystemBackend.DeleteDirectory(_directory);
        }
    }
}
