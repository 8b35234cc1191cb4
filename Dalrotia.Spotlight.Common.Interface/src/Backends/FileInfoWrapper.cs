/*
 * Adapts FileInfo to IFileInfo, or acts as a plain data holder when built without one. Each getter
 * prefers the wrapped FileInfo and falls back to its backing field only when there is no FileInfo.
 * As a result, the setters change what is read only on an instance that wraps nothing.
 */
using System;
using System.IO;

#pragma warning disable CS1591

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public class FileInfoWrapper : IFileInfo
    {
        private readonly FileInfo _fileInfo;
        private string _fullName;
        private long _length;
        private DateTime _lastWriteTime;
        private DateTime _creationTime;

        public FileInfoWrapper()
        {
        }

        public FileInfoWrapper(string fileName)
        {
            _fileInfo = new FileInfo(fileName);
        }

        public FileInfoWrapper(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        /// <summary>
        /// Name has no backing field, so it is null on an instance that wraps no FileInfo.
        /// </summary>
        public string Name => _fileInfo?.Name;

        public string FullName
        {
            get => _fileInfo?.FullName ?? _fullName;
            set => _fullName = value;
        }

        public long Length
        {
            // With a wrapped file this reads FileInfo.Length, which throws FileNotFoundException
            // if the file does not exist.
            get => _fileInfo?.Length ?? _length;
            set => _length = value;
        }

        public DateTime LastWriteTime
        {
            get => _fileInfo?.LastWriteTime ?? _lastWriteTime;
            set => _lastWriteTime = value;
        }

        public DateTime CreationTime
        {
            get => _fileInfo?.CreationTime ?? _creationTime;
            set => _creationTime = value;
        }
    }
}
