/*
 * Picks a loader for a drive, runs it to produce FileSystemData and forwards its progress through
 * OnProgress. Load chooses the NTFS or generic loader from the drive format. It lets only one load
 * run at a time through an interlocked flag, and retries once with the generic loader when a
 * non-generic load throws. The active loader is held in a field only while Load runs, so Cancel
 * from another thread can reach it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    [ExportEx(typeof(IFileSystemLoaderFactory))]
    public class FileSystemLoaderFactory : IFileSystemLoaderFactory
    {
        public event Action<double> OnProgress;

        private readonly ILogger _logger = LoggerFactory.GetLogger<FileSystemLoaderFactory>(Component.SystemSpeedup);
        private readonly IRegistry _registry;
        /// <summary>
        /// 0 when idle and 1 while Load runs; it is changed only through Interlocked.
        /// </summary>
        private int _isLoading;
        private IFileSystemLoader _fsLoader;

        public FileSystemLoaderFactory(IRegistry registry)
        {
            _registry = registry;
        }

        public FileSystemData Load(DriveInfo drive, bool forceGenericLoader = false)
        {
            var fsType = GetFileSystemType(drive, forceGenericLoader);

            if (fsType == FileSystemType.Unknown)
            {
                _logger.Warning("Unknown filesystem: {Name}", drive.Name);
                return null

                    ;
            }

            // Atomically moves the flag from 0 to 1; a caller arriving while another load runs
            // gets null without entering the try block.
            if (Interlocked.CompareExchange(ref _isLoading, 1, 0) != 0)
            {
                _logger.Warning("There is already another load in progress");
                return null;
            }

            try
            {
                _fsLoader = CreateLoader(fsType);
                _logger.Verbose("loading filesystem {Name}... ", _fsLoader.GetType().Name);

                _fsLoader.OnProgress += UpdateProgress;
                return _fsLoader.Load(drive);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to load filesystem {Name}, error: {Message}", _fsLoader.GetType().Name,
                    e.Message);
                // A failed generic load has no fallback, so the caller gets null.
                if (fsType == FileSystemType.Generic)
                {
                    return null;
                }

                // The progress handler follows the replacement loader, so the retry still reports
                // progress.
                _fsLoader.OnProgress -= UpdateProgress;
                _fsLoader = CreateLoader(FileSystemType.Generic);
                _fsLoader.OnProgress += UpdateProgress;
                _logger.Verbose("loading filesystem {Name}... ", _fsLoader.GetType().Name);

                return _fsLoader.Load(drive);
            }
            finally
            {
                // Runs after a success, a null return or a retry. It detaches the handler, drops
                // the loader and clears the flag so the next Load can start.
                _fsLoader.OnProgress -= UpdateProgress;
                _fsLoader = null;
                Interlocked.Decrement(ref _isLoading);
            }
        }

        public List<DriveInfo> GetAvailableDrives(IEnumerable<string> driveNames)
        {
            return FileSystemHelper.GetLocalDrives(driveNames);
        }

        public void Cancel()
        {
            // Exchanging 1 for 1 never changes the flag and only reads it atomically, so
            // cancellation reaches the loader only while a load is running.
            if (Interlocked.CompareExchange(ref _isLoading, 1, 1) == 1)
            {
                _fsLoader?.Cancel();
            }
        }

        /// <summary>
        /// Returns NtfsPartition for NTFS and GenericPartition for every other type; if
        /// constructing the NTFS loader throws, the error is logged and the generic loader is
        /// returned.
        /// </summary>
        protected virtual IFileSystemLoader CreateLoader(FileSystemType fsType)
        {
            try
            {
                if (fsType == FileSystemType.NTFS)
                {
                    return new NtfsPartition();
                }
            }
            catch(Exception e)
            {
                _logger.Error(e, "Failed to load NTFS partition, error: {Message}", e.Message);
            }
            return new GenericPartition(_registry);
        }

        private void UpdateProgress(double progress)
        {
            OnProgress?.Invoke(progress);
        }

        private FileSystemType GetFileSystemType(DriveInfo drive, bool forceGenericLoader)
        {
            try
            {
                // The comparison ignores case, so "ntfs" also selects NTFS unless
                // forceGenericLoader is set.
                return string.Compare("NTFS", drive.DriveFormat, StringComparison.OrdinalIgnoreCase) == 0 && !forceGenericLoader ? FileSystemType.NTFS : FileSystemType.Generic;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Cannot get file system for {Name}: {Message}", drive.Name, e.Message);
                // If DriveFormat throws, returning Unknown makes Load log a warning and return
                // null.
                return FileSystemType.Unknown;
            }
        }
    }
}
