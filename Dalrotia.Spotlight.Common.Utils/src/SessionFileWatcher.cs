using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Watches the shared session folder (UserModeHelper.FullSessionDir) for session files that
    /// match the filter being created or written; the folder is created when missing.
    /// </summary>
    internal sealed class SessionFileWatcher : IDisposable
    {
        private readonly FileSystemWatcher _watcher;

        public SessionFileWatcher(string filter, FileSystemEventHandler handler)
        {
            Directory.CreateDirectory(UserModeHelper.FullSessionDir);
            _watcher = new FileSystemWatcher(UserModeHelper.FullSessionDir, filter)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite
            };
            _watcher.Created += handler;
            _watcher.Changed += handler;
            _watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            _watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            _watcher.Dispose();
        }
    }
}
