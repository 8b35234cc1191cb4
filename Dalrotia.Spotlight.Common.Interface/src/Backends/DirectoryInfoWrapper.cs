/*
 * Adapts System.IO.DirectoryInfo to IDirectoryInfo, built from a path or from an existing
 * instance. Its properties read straight through to the wrapped object. EnumerateFiles lazily
 * wraps each file in a FileInfoWrapper, so files are listed only as the returned sequence is
 * iterated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public class DirectoryInfoWrapper : IDirectoryInfo
    {
        private readonly DirectoryInfo _directoryInfo;

        public string Name => _directoryInfo.Name;

                public string FullName => _directoryInfo.FullName;

                public DateTime LastWriteTime => _directoryInfo.LastWriteTime;

                public DirectoryInfoWrapper(string fileName)
        {
            // DirectoryInfo does not check that the path exists at construction.
            _directoryInfo = new DirectoryInfo(fileName);
        }

        public DirectoryInfoWrapper(DirectoryInfo directoryInfo)
        {
            _directoryInfo = directoryInfo;
        }

                public IEnumerable<IFileInfo> EnumerateFiles() =>
            _directoryInfo.EnumerateFiles().Select(x => new FileInfoWrapper(x));

    }
}
