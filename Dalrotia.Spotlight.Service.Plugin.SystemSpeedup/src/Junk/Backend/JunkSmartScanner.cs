/*
 * Scans for junk files by walking the rules from IJunkDefinitions for one session and user, and
 * raises ItemFound with a JunkSmartScannerItemEventArgs for each matching file on a fixed local
 * drive. CalculateJunk drives a pass: it refuses to start while _busy is set and stores the token
 * that IsCancelled checks between rules, between paths and at each directory level. Scan walks
 * subdirectories recursively and hands each directory to ScanGetFiles, which applies the full-path
 * and file-name exclusions before notifying. Exceptions are caught per rule and per directory and
 * logged, so one bad path does not end the pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    public class JunkSmartScannerItemEventArgs : EventArgs
    {
        public string Category { get; set; }
        public string Location { get; set; }
        public ulong Size { get; set; }
        public FileResultItem Item { get; set; }
    }

    [ExportEx(typeof(IJunkSmartScanner))]
    [TransientReuse]
    public class JunkSmartScanner : IJunkSmartScanner
    {
        /// <summary>
        /// Handlers receive JunkSmartScannerItemEventArgs typed as object, so subscribers must cast
        /// the argument to read it.
        /// </summary>
        public event EventHandler<object> ItemFound;

        /// <summary>
        /// Set for the length of a CalculateJunk pass. A call made while it is set returns false at
        /// once.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Replaced on each CalculateJunk call. Until then it is None, so IsCancelled reports
        /// false.
        /// </summary>
        private CancellationToken _cancellationToken;

        private readonly IJunkDefinitions _junkDefinitions;

        public JunkSmartScanner(IJunkDefinitions junkDefinitions)
        {
            _junkDefinitions = junkDefinitions;
            _cancellationToken = CancellationToken.None;
        }

        public Action<string, bool> Log { get; set; }

        /// <summary>
        /// Returns false only when busy or already cancelled at the start. Otherwise it returns
        /// true, even if the pass was cancelled partway or rules threw.
        /// </summary>
        public bool CalculateJunk(int sessionId, string userSid, IReadOnlyCollection<string> exclude, CancellationToken cancellationToken)
        {
            if (_busy)
            {
                Log?.Invoke("Scan is busy", true);
                return false;
            }

            _cancellationToken = cancellationToken;

            if (IsCancelled())
            {
                return false;
            }

            _busy = true;

            Log?.Invoke(string.Format("Calculating junk in session {0} and for user {1}", sessionId, userSid), false);

            var rules = _junkDefinitions.GetRules(sessionId, userSid);

            foreach (var rule in rules)
            {
                // might cancel between the scans on a rule path
                if (IsCancelled())
                {
                    break;
                }

                // An exception from one rule's paths is logged as an error, and the loop moves on
                // to the next rule.
                try
                {
                    // a single rule can scan multiple paths
                    foreach (var entry in rule.Paths)
                    {
                        // might cancel between the paths for 1 rule
                        if (IsCancelled())
                        {
                            break;
                        }

                        // A path that is not on a ready fixed drive is skipped without any log
                        // entry.
                        if (IsOnFixedDrive(entry))
                        {
                            Scan(rule.Category, entry, rule.Pattern, exclude, rule.ExcludedFileNames, rule.Recursive);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log?.Invoke("Calculate Junk error: " + ex.Message, true);
                }
            }

            _busy = false;
            return true;
        }

        protected void NotifyItemFound(string category, string location, ulong size)
        {
            ItemFound?.Invoke(this, new JunkSmartScannerItemEventArgs { Category = category, Location = location, Size = size });
        }

        private static bool IsOnFixedDrive(string path)
        {
            try
            {
                // if we have a network path (\\DRV) then we definitely don't scan it
                if (path.StartsWith("\\"))
                {
                    return false;
                }

                // Only the first character is used as the drive name, so "C:\Windows\Temp" gives
                // drive "C". A relative or malformed path that makes DriveInfo throw returns false
                // in the catch below.
                DriveInfo drive = new DriveInfo(path.Substring(0, 1));

                // Removable, network and optical drives, or a drive that is not ready, all return
                // false.
                return drive.IsReady && (drive.DriveType == DriveType.Fixed);
            }
            catch
            {
                return false;
            }
        }

        private void ScanGetFiles(string category, string path, string pattern, IReadOnlyCollection<string> excludeFullPaths, IReadOnlyCollection<string> excludeFileNames)
        {
            var di = new DirectoryInfo(path);

            // check if it's a full directory
            if (!di.Exists)
            {
                return;
            }

            // The pattern filters names in this directory only. Recursion into subdirectories is
            // handled by Scan.
            var files = di.EnumerateFiles(pattern);

            foreach (var fileInfo in files)
            {
                // Both exclusion lists are compared ignoring case. A null list excludes nothing.
                if ((excludeFullPaths != null) && excludeFullPaths.Contains(fileInfo.FullName, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                if ((excludeFileNames != null) && excludeFileNames.Contains(fileInfo.Name, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                NotifyItemFound(category, fileInfo.FullName, (ulong)fileInfo.Length);
            }
        }

        private void Scan(string category, string path, string pattern, IReadOnlyCollection<string> excludeFullPaths, IReadOnlyCollection<string> excludeFileNames, bool recursive)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // avoid adding skipped entries for empty paths (can happen for recyclebin when the system is Win XP)
                Log?.Invoke("Scan invalid path error", false);
                return;
            }

            if (IsCancelled())
            {
                return;
            }

            try
            {
                ScanGetFiles(category, path, pattern, excludeFullPaths, excludeFileNames);
            }
            catch (Exception ex)
            {
                // These access and path errors are logged with the error flag false, and any other
                // exception is flagged as an error. FileNotFoundException is listed here but not
                // in the subdirectory handler below.
                var isRedundantException =
                    (ex is UnauthorizedAccessException) || (ex is PathTooLongException) || (ex is FileNotFoundException) || (ex is DirectoryNotFoundException);

                // IO errors are errors :)
                Log?.Invoke(@"Scan get files error (" + pattern + "): " + ex.Message, !isRedundantException);
            }

            // A non-recursive rule has still had its top directory scanned above.
            if (!recursive || IsCancelled())
            {
                // if we are not performing recursive scan or asked to be cancelled return
                return;
            }

            try
            {
                // If enumeration throws partway, the remaining subdirectories of this path are
                // skipped, but files already reported still stand.
                var subPaths = Directory.EnumerateDirectories(path);

                foreach (var subPath in subPaths)
                {
                    // Checked before each subdirectory. The nested Scan checks again on entry.
                    if (IsCancelled())
                    {
                        break;
                    }

                    // Scan - recursive subdirectories only
                    Scan(category, subPath, pattern, excludeFullPaths, excludeFileNames, true);
                }
            }
            catch (Exception ex)
            {
                var isRedundantException = (ex is UnauthorizedAccessException) || (ex is PathTooLongException) || (ex is DirectoryNotFoundException);

                Log?.Invoke("Can't get subdirectories for \"" + path + "\", error: " + ex.Message, !isRedundantException);
            }
        }

        private bool IsCancelled()
        {
            // Every positive check logs "Scan is cancelled", so one cancellation can produce
            // several log lines as the nested loops unwind.
            var result = _cancellationToken.IsCancellationRequested;

            if (result)
            {
                Log?.Invoke("Scan is cancelled", false);
            }

            return result;
        }
    }
}
