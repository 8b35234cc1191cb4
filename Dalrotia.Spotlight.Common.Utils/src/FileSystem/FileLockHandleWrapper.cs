/*
 * Adapts a CertificateTools.FileLockHandle to IFileLockHandle, and disposing the wrapper disposes
 * the wrapped handle.
 */
namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    using System;

    internal sealed class FileLockHandleWrapper : IFileLockHandle, IDisposable
    {
        private CertificateTools.FileLockHandle _fileLockHandle;
        public FileLockHandleWrapper(CertificateTools.FileLockHandle fileLockHandle)
        {
            _fileLockHandle = fileLockHandle;
        }

        public void Dispose()
        {
            // The null-conditional call plus clearing the field makes a second Dispose, or a
            // wrapper built around null, a no-op.
            _fileLockHandle?.Dispose();
            _fileLockHandle = null;
        }
    }
}
