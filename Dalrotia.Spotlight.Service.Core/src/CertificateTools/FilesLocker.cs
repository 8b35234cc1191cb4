/*
 * Keeps one FileLockHandle per path, obtained through FileLockHandle.SetReadAccess, until paths
 * are unlocked singly, all together, or on disposal. Paths given to the constructor feed the
 * parameterless LockAll, while the overload locks any other set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;

namespace Dalrotia.Spotlight.Service.Core.CertificateTools
{
    internal class FilesLocker : IDisposable
    {
        private readonly ReadOnlyCollection<string> _filesPaths;
        /// <summary>
        /// Keyed by the exact path string with the default comparer, so different spellings of one
        /// file count as separate entries.
        /// </summary>
        private readonly Dictionary<string, FileLockHandle> _lockedFiles = new Dictionary<string, FileLockHandle>();

        public FilesLocker(ReadOnlyCollection<string> filesPaths = null)
        {
            _filesPaths = filesPaths ?? new ReadOnlyCollection<string>(Array.Empty<string>());
        }

        public virtual void LockAll()
        {
            LockAll(_filesPaths);
        }

        public virtual void LockAll(IEnumerable<string> filePaths)
        {
            // If SetReadAccess throws partway, the paths locked before it stay held until
            // UnlockAll or Dispose.
            foreach (var filePath in filePaths)
                Lock(filePath);
        }

        public void UnlockAll()
        {
            foreach (var lockedFile in _lockedFiles.Values)
                lockedFile.Release();
            _lockedFiles.Clear();
        }

        public void Unlock(string filePath)
        {
            if (_lockedFiles.ContainsKey(filePath))
            {
                _lockedFiles[filePath].Release();
                _lockedFiles.Remove(filePath);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Lock(string filePath)
        {
            // A path already present is skipped, so locking it twice leaves one handle, and a
            // single Unlock releases it.
            if (!_lockedFiles.ContainsKey(filePath))
                _lockedFiles.Add(filePath, FileLockHandle.SetReadAccess(filePath));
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
