using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    /// <summary>
    /// Holds a file open for reading and shares it for reading only, so nobody can change, replace
    /// or delete it until the handle is released.
    /// </summary>
    internal sealed class FileLockHandle : IDisposable
    {
        private FileStream _stream;

        private FileLockHandle(FileStream stream)
        {
            _stream = stream;
        }

        public static FileLockHandle SetReadAccess(string filePath)
        {
            return new FileLockHandle(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public void Release()
        {
            _stream?.Dispose();
            _stream = null;
        }

        public void Dispose()
        {
            Release();
        }
    }
}
