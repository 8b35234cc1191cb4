/*
 * Keeps one lock handle per file path, taken from FileLockHandle.SetReadAccess, in a dictionary
 * keyed by that path, so each path is locked at most once and can be released on its own or
 * together with the rest. The parameterless LockAll uses the paths given to the constructor, and
 * Dispose releases everything through UnlockAll.
 */
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.CertificateTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.CertificateTools
{
    /// <summary>
    /// Supported modules use this object to lock the processes files
    /// </summary>
    internal class FilesLocker : IDisposable
    {
        private readonly ReadOnlyCollection<string> _filesPaths;
        private readonly Dictionary<string, FileLockHandle> _lockedFiles = new Dictionary<string, FileLockHandle>();

        public FilesLocker(ReadOnlyCollection<string> filesPaths = null)
        {
            // A null list becomes an empty collection, so the parameterless LockAll then locks
            // nothing instead of failing.
            _filesPaths = filesPaths ?? new ReadOnlyCollection<string>(new string[0]);
        }

        public virtual void LockAll()
        {
            LockAll(_filesPaths);
        }

        public virtual void LockAll(IEnumerable<string> filePaths)
        {
            // If Lock throws for one path, the paths handled before it stay locked in the
            // dictionary until UnlockAll or Dispose.
            foreach (var filePath in filePaths)
            {
                Lock(filePath);
            }
        }

        public void UnlockAll()
        {
            foreach (var fileLockHandle in _lockedFiles.Values)
            {
                fileLockHandle.Release();
            }
            _lockedFiles.Clear();
        }

        public void Unlock(string filePath)
        {
            // A path that was never locked, or was already unlocked, is ignored.
            if (!_lockedFiles.ContainsKey(filePath)) return;
            _lockedFiles[filePath].Release();
            _lockedFiles.Remove(filePath);
        }

        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        protected void Lock(string filePath)
        {
            // The dictionary's default string comparer is case-sensitive, so the same file spelled
            // with different casing becomes a separate entry with its own handle.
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
