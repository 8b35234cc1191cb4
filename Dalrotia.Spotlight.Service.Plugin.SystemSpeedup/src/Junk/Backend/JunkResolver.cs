/*
 * Deletes junk files one entry at a time, records each outcome in the entry's ResolveStatus, and
 * tells the caller whether the entry counts as handled. Initialize must run before Resolve,
 * because it calls the base class's LoadSettings and stores the exclusion list that Resolve checks
 * first. Resolve then hands the entry to DeleteJunkItem, which respects ResolveEnabled and uses
 * the file-system backend both to delete the file and to confirm it is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    [ExportEx(typeof(IJunkResolver))]
    [TransientReuse]
    public class JunkResolver : ResolverBackendBase, IJunkResolver
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        /// <summary>
        /// Set only by Initialize. Resolve reads it without a null check, so Initialize must be
        /// called first.
        /// </summary>
        private IEnumerable<string> _exclusions;

        public JunkResolver(IFileSystemBackend fileSystemBackend, IRegistry registry)
            : base(registry)
        {
            _fileSystemBackend = fileSystemBackend;
        }

        /// <summary>
        /// Optional message sink, where the bool marks error-level entries. Every call uses
        /// ?.Invoke, so leaving it null simply disables logging.
        /// </summary>
        public Action<string, bool> Log { get; set; }

        public void Initialize(IEnumerable<string> exclusions)
        {
            LoadSettings();
            // A null exclusion list becomes empty, so that no entry is excluded.
            _exclusions = exclusions ?? Enumerable.Empty<string>();
        }

        public bool Resolve(JunkIssueStorageItemEntry item)
        {
            // Compares the whole location ignoring case, so "C:\Temp\a.log" is excluded by an
            // entry "c:\temp\A.LOG".
            if (_exclusions.Contains(item.Location, StringComparer.OrdinalIgnoreCase))
            {
                Log?.Invoke("Excluding file " + item.Location, false);
                // An excluded entry is reported as Succeeded and returns true without touching the
                // disk.
                item.ResolveStatus = ResolveStatus.Succeeded;
                return true;
            }

            try
            {
                Log?.Invoke("Deleting file " + item.Location, false);
                DeleteJunkItem(item);
            }
            catch (Exception ex)
            {
                // Reached only when something throws outside DeleteJunkItem's own try block.
                // GeneralError falls to the default branch below and returns false.
                item.ResolveStatus = ResolveStatus.GeneralError;
                Log?.Invoke("Resolve item error: " + ex.Message, true);
            }

            // True means the entry was dealt with, even when deletion failed or resolving is
            // disabled. Limit-reached, GeneralError and any other status return false.
            switch (item.ResolveStatus)
            {
                case ResolveStatus.Succeeded:
                case ResolveStatus.FailedToResolve:
                case ResolveStatus.SkippedResolveDisabled:
                    return true;

                case ResolveStatus.SkippedPartialFixLimitReached:
                    return false;

                default:
                    return false;
            }
        }

        private void DeleteJunkItem(JunkIssueStorageItemEntry item)
        {
            if (!ResolveEnabled)
            {
                item.ResolveStatus = ResolveStatus.SkippedResolveDisabled;
                return;
            }

            Log?.Invoke("Deleting file " + item.Location, false);

            try
            {
                // Success needs DeleteFile to return true and the file to be absent afterwards. A
                // delete that returns true while the file still exists becomes FailedToResolve.
                item.ResolveStatus = _fileSystemBackend.DeleteFile(item.Location, FileOptions.Force | FileOptions.OverrideFileProtection) && !_fileSystemBackend.FileExists(item.Location)
                    ? ResolveStatus.Succeeded
                    : ResolveStatus.FailedToResolve;
            }
            catch (Exception ex)
            {
                // A backend exception is logged as a non-error and mapped to FailedToResolve, so
                // Resolve still returns true for this entry.
                item.ResolveStatus = ResolveStatus.FailedToResolve;
                Log?.Invoke("File deletion error: " + ex.Message, false);
            }
        }
    }
}
