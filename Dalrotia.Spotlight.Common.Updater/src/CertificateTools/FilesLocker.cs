using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools
{
    /// <summary>
    /// Files locker.
    /// </summary>
    internal class FilesLocker : IDisposable
    {
        private readonly ReadOnlyCollection<string> _filesPaths;
        private readonly Dictionary<string, FileLockHandle> _lockedFiles = new Dictionary<string, FileLockHandle>();

        public FilesLocker(ReadOnlyCollection<string> filesPaths = null)
        {
            _filesPaths = filesPaths ?? new ReadOnlyCollection<string>(Array.Empty<string>());
        }

        /// <summary>
        /// Locks all new files in the given list of paths.
        /// </summary>
        public virtual void LockAll()
        {
            LockAll(_filesPaths);
        }

        /// <summary>
        /// Locks all  new files of the given list of paths.
        /// </summary>
        /// <param name="filePaths">File paths list to be locked.</param>
        public virtual void LockAll(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                Lock(filePath);
            }
        }

        /// <summary>
        /// Unlock all file.
        /// </summary>
        public void UnlockAll()
        {
            foreach (var lockHandle in _lockedFiles.Values)
            {
                lockHandle.Release();
            }
            _lockedFiles.Clear();
        }

        /// <summary>
        /// Removes the lock on file with specified path.
        /// </summary>
        /// <param name="filePath">Path of file.</param>
        public void Unlock(string filePath)
        {
            if (!_lockedFiles.ContainsKey(filePath))
            {
                return;
            }

            _lockedFiles[filePath].Release();
            _lockedFiles.Remove(filePath);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Locks file with specified path.
        /// </summary>
        /// <param name="filePath">Path of file.</param>
        protected void Lock(string filePath)
        {
            if (!_lockedFiles.ContainsKey(filePath))
            {
                _lockedFiles.Add(filePath, FileLockHandle.SetReadAccess(filePath));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnlockAll();
            }
        }
    }
}
