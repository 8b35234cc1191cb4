/*
 * Finds groups of duplicate files under a set of search folders and reports progress from 0 to 100
 * while it works. GetDuplicates first loads the file systems of the existing search folders
 * through the duplicate file system. It then gets candidate groups of equal size and type from
 * that file system and keeps only files under the search folders and outside the built-in system
 * folders. Each group is narrowed by hashing larger and larger parts of its files, with groups
 * processed in parallel. Loading covers the first 20 percent of progress and hashing the remaining
 * 80, driven by shared byte counters; Cancel sets a flag that the later stages check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using DryIoc;
using DryIocAttributes;
using IEnvironment = Dalrotia.Spotlight.Common.Utils.IEnvironment;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    /// <summary>
    /// Registered as the IDuplicateFileScannerBackend export; one instance holds per-scan state in
    /// its fields, so scans on the same instance should not overlap.
    /// </summary>
    [ExportEx(typeof(IDuplicateFileScannerBackend))]
    public class DuplicateFileScannerBackend : IDuplicateFileScannerBackend
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<DuplicateFileScannerBackend>(Component.DuplicateFinder);
        private readonly IFileSystemLoaderFactory _fsLoaderFactory;
        private readonly IDuplicateFileSystem _duplicateFS;
        private readonly IDuplicateFileHash _duplicateFileHash;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IEnvironment _environment;
        private readonly IFileSystemItemFactory _fsItemFactory;
        /// <summary>
        /// System folders built once at construction; a file whose path contains any of them,
        /// case-insensitively, is dropped even if it lies under a search folder.
        /// </summary>
        private readonly List<string> _excludedPaths;
        /// <summary>
        /// Reset at the start of each GetDuplicates call, so a Cancel made before a scan starts has
        /// no effect on it.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Bytes of candidate files settled so far during hashing; parallel group filtering updates
        /// it with Interlocked.Add.
        /// </summary>
        private long _processedFileSize;
        /// <summary>
        /// Sum of the sizes of all candidate files after path filtering; the denominator for
        /// hashing progress.
        /// </summary>
        private long _totalFileSize;

        public event EventHandler<double> OnProgress;

        public DuplicateFileScannerBackend(IFileSystemLoaderFactory fsLoaderFactory, IDuplicateFileSystem duplicateFS, IDuplicateFileHash duplicateFileHash, IFileSystemBackend fileSystemBackend, IEnvironment environment)
        {
            _fsLoaderFactory = fsLoaderFactory;
            _duplicateFS = duplicateFS;
            _duplicateFileHash = duplicateFileHash;
            _fileSystemBackend = fileSystemBackend;
            _environment = environment;
            _fsItemFactory = new FileSystemItemFactory();
            // Uses the injected environment for most folders but the static Environment for
            // Program Files.
            _excludedPaths = GetDefaultExcludedPaths();
        }

        public void Cancel()
        {
            _cancelled = true;
        }

        public List<DuplicateFileGroup> GetDuplicates(IEnumerable<string> searchPaths, IEnumerable<KnownFileType> types, IEnumerable<string> exclusions, bool ignoreSmallFiles)
        {
            var duplicates = new List<DuplicateFileGroup>();
            // Pre-filtering the paths keeps a missing folder from reaching the loader; if none
            // exist, or no types are given, an empty list is returned before any progress is
            // raised.
            _cancelled = false;
            var existingSearchPaths = searchPaths.Where(item => _fileSystemBackend.DirectoryExists(item)).ToList();
            if (!existingSearchPaths.Any() || !types.Any())
            {
                _logger.Warning("Invalid arguments");
                return duplicates;
            }

            if (!LoadFilesystems(existingSearchPaths))
            {
                _logger.Warning("Cannot load file systems for {Drives}", string.Join(";", existingSearchPaths.GetLocalDrives()));
                return duplicates;
            }

            if (!_cancelled)
            {
                duplicates.AddRange(DetectDuplicateFiles(existingSearchPaths, types, exclusions, ignoreSmallFiles));
            }

            // Raised even after a cancel, so listeners always see completion.
            OnProgress?.Invoke(this, 100);
            _logger.Verbose("{Count} duplicate files found", duplicates.Count);

            return duplicates;
        }

        private List<string> GetDefaultExcludedPaths()
        {
            return new List<string>
            {
                _environment.GetFolderPath(Environment.SpecialFolder.Windows),
                _environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                _environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                GetProgramFilesFolder()
            };
        }

        /// <summary>
        /// A 32-bit process on 64-bit Windows gets "Program Files (x86)" for ProgramFiles, so the
        /// suffix is stripped to also exclude the 64-bit folder.
        /// </summary>
        private static string GetProgramFilesFolder()
        {
            var x86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (x86.EndsWith("(x86)"))
            {
                x86 = x86.Replace(" (x86)", string.Empty);
            }
            return x86;
        }

        private bool LoadFilesystems(IEnumerable<string> searchPaths)
        {
            _logger.Verbose("Loading file systems for {Drives}", string.Join(";", searchPaths.ToList().GetLocalDrives()));
            // Subscribed only while Load runs and removed in finally, so handlers do not pile up
            // across repeated scans.
            _duplicateFS.OnProgress += FileSystemLoadProgress;
            try
            {
                return _duplicateFS.Load(searchPaths, _fsLoaderFactory, _fsItemFactory);
            }
            finally
            {
                _duplicateFS.OnProgress -= FileSystemLoadProgress;
            }
        }

        private void FileSystemLoadProgress(double percentage)
        {
            // Maps load progress 0–100 onto 0–20, e.g. 50 becomes 10.
            OnProgress?.Invoke(this, Math.Min(20, percentage * 0.2));
        }

        private void DetectDuplicatesProgress()
        {
            // Maps hashing onto 20–99.99, e.g. 3 of 12 MB processed gives 20 + 0.25 × 80 = 40; the
            // cap keeps 100 for the final report in GetDuplicates.
            OnProgress?.Invoke(this, Math.Min(99.99, 20 + (double)_processedFileSize / _totalFileSize * 80));
        }

        private IEnumerable<List<MultiDiskFileInfo>> GetDuplicatesBySizeAndType(IEnumerable<KnownFileType> types, bool ignoreSmallFiles)
        {
            var result = Enumerable.Empty<List<MultiDiskFileInfo>>();
            // DetectDuplicateFiles on the duplicate file system reports its groups through the
            // Completed event, so this blocks until the handler stores them; if the event fires
            // during the call, Wait returns at once.
            using (var doneEvent = new ManualResetEventSlim(false))
            {
                void HandleFileScan(object sender, IEnumerable<List<MultiDiskFileInfo>> args)
                {
                    result = args;
                    doneEvent.Set();
                }

                _duplicateFS.Completed += HandleFileScan;
                try
                {
                    _duplicateFS.DetectDuplicateFiles(types, ignoreSmallFiles);
                    doneEvent.Wait();
                }
                finally
                {
                    _duplicateFS.Completed -= HandleFileScan;
                }
            }

            return result;
        }

        private IEnumerable<DuplicateFileGroup> DetectDuplicateFiles(IEnumerable<string> searchPaths, IEnumerable<KnownFileType> types, IEnumerable<string> exclusions, bool ignoreSmallFiles)
        {
            var allPotentialDuplicatesBySizeAndType = GetDuplicatesBySizeAndType(types, ignoreSmallFiles);
            var allPotentialDuplicatesBySizeTypeAndPath = GetDuplicatesByPath(searchPaths, exclusions, allPotentialDuplicatesBySizeAndType);
            _processedFileSize = 0;
            _totalFileSize = allPotentialDuplicatesBySizeTypeAndPath.Sum(g => g.Sum(f => f.Size));
            // Every file left after path filtering counts toward the total before hashing starts,
            // so progress can reach the end even for files later found unique.
            return _cancelled
                ? new List<DuplicateFileGroup>()
                : allPotentialDuplicatesBySizeTypeAndPath
                    .AsParallel()
                    .SelectMany(FilterSameSizeFiles)
                    .Select(g =>
                    {
                        var firstFile = g.First();
                        // The group name comes from the file with the earliest ModifiedDate; on
                        // equal dates the later file in the group wins. Each file's last write
                        // time is fetched again by drive and id, falling back to
                        // DateTime.MinValue.
                        return new DuplicateFileGroup(g.Aggregate((current, next) => current != null && current.ModifiedDate < next.ModifiedDate ? current : next).Item.Name, firstFile.Size, firstFile.KnownType,
                            g.Select(bi => new DuplicateFile(bi.Id, bi.Path, bi.ExcludedButShown, _duplicateFS.Fetch(bi.DriveName, Convert.ToInt32(bi.Id)).WinApiFileSystemInfo?.LastWriteTime ?? DateTime.MinValue)).OrderBy(file => file.FullFileName).ToList());
                    })
                    .OrderByDescending(g => g.Size)
                    .ToList();
        }

        private List<List<MultiDiskFileInfo>> GetDuplicatesByPath(IEnumerable<string> searchPaths, IEnumerable<string> exclusions, IEnumerable<List<MultiDiskFileInfo>> allPotentialDuplicatesBySizeAndType)
        {
            var result = new List<List<MultiDiskFileInfo>>();
            foreach (var potentialDuplicatesGroupedBySizeAndType in allPotentialDuplicatesBySizeAndType)
            {
                var items = new List<MultiDiskFileInfo>();
                foreach (var file in potentialDuplicatesGroupedBySizeAndType)
                {
                    // The trailing backslash makes a search folder match only whole folder names,
                    // e.g. "C:\Data" becomes "c:\data\", which does not match "C:\DataOld\a.txt".
                    if (searchPaths.Any(s => file.Path.ToLower().Contains(s.ToLower().TrimEnd('\\') + "\\")) && !_excludedPaths.Any(s => file.Path.ToLower().Contains(s.ToLower())))
                    {
                        if (exclusions.Any(s => file.Path.ToLower().Contains(s.ToLower())))
                        {
                            file.ExcludedButShown = true;
                        }

                        items.Add(file);
                    }
                }

                // A group whose files all match user exclusions is dropped; otherwise excluded
                // files are kept but sorted after the others (false orders before true).
                if (items.Any(i => !i.ExcludedButShown))
                {
                    result.Add(items.OrderBy(i => i.ExcludedButShown).ToList());
                }
            }

            return result;
        }

        private List<List<MultiDiskFileInfo>> FilterSameSizeFiles(List<MultiDiskFileInfo> potentialDuplicatesGroupedBySizeAndType)
        {
            // Groups are nonempty here because GetDuplicatesByPath only adds groups with at least
            // one file.
            var size = potentialDuplicatesGroupedBySizeAndType.First().Size;

            var clusterSize = _duplicateFileHash.ClusterSize;
            // reportProgress marks the stage that covers the whole file, where each file's size is
            // counted as it is hashed; files larger than one cluster are checked first cluster,
            // middle cluster, trailing part, then the whole file.
            var reportProgress = size <= clusterSize;
            var result = FilterByHash(potentialDuplicatesGroupedBySizeAndType, 0, clusterSize, reportProgress);

            if (!reportProgress)
            {
                reportProgress = size <= clusterSize * 2;
                // endSize is the length of the trailing partial cluster; when the size is an exact
                // multiple of the cluster size the last whole cluster is used.
                var endSize = size % clusterSize == 0 ? clusterSize : size % clusterSize;
                // E.g. cluster 4096, size 10000: 10000 / 4096 = 2, halved is 1, so mid = 4096;
                // endSize = 1808 and end = 8192. Because 10000 ≤ 3 × 4096, the three reads cover
                // the whole file and the full-file hash is skipped.
                var mid = Math.Max(1, (int)(size / clusterSize) / 2) * clusterSize;
                result = result.SelectMany(g => FilterByHash(g, mid, clusterSize, reportProgress)).ToList();
                if (!reportProgress)
                {
                    reportProgress = size <= clusterSize * 3;
                    var end = size - endSize;
                    result = result.SelectMany(g => FilterByHash(g, end, endSize, reportProgress)).ToList();
                    if (!reportProgress)
                    {
                        result = result.SelectMany(g => FilterByHash(g, 0, size, true)).ToList();
                    }
                }
            }

            return result;
        }

        private List<List<MultiDiskFileInfo>> FilterByHash(List<MultiDiskFileInfo> group, long start, long size, bool reportProgress)
        {
            // Files whose hash comes back null (missing, failed or cancelled) fall into the null
            // key and are discarded.
            var result = group
                .GroupBy(f => UpdateFileHash(f, start, size, reportProgress))
                .Where(g => g.Key.HasValue)
                .Select(g => g.ToList())
                .ToList();

            // In a partial stage only files proved unique, in single-file groups, are counted as
            // done, since the rest go on to later stages.
            if (!reportProgress)
            {
                var processedFileSize = result.Where(g => g.Count == 1).Sum(f => f.First().Size);
                Interlocked.Add(ref _processedFileSize, processedFileSize);
                DetectDuplicatesProgress();
            }

            // A group needs at least two files with the same hash to stay a duplicate candidate.
            result = result.Where(g => g.Count > 1).ToList();
            return result;
        }

        private long? UpdateFileHash(MultiDiskFileInfo file, long start, long size, bool reportProgress)
        {
            // Once cancelled, every remaining file hashes to null, which empties all groups
            // without touching the disk; such files are not counted toward progress.
            if (_cancelled)
            {
                return null;
            }

            int result;
            try
            {
                var filePath = file.Path;
                if (!_fileSystemBackend.FileExists(filePath))
                {
                    file.FileHash = 0;
                    return null;
                }

                result = _duplicateFileHash.GetFileHash(filePath, start, size);
            }
            catch (Exception ex)
            {
                // I/O errors are logged as warnings and any other exception as an error; either
                // way the file drops out of its group.
                var logLevel = ex is System.IO.IOException ? Serilog.Events.LogEventLevel.Warning : Serilog.Events.LogEventLevel.Error;
                _logger.Write(logLevel, "Error getting file hash for {Path}", file.Path);
                file.FileHash = 0;
                return null;
            }
            finally
            {
                // Runs on a missing file or a failed hash too, so progress still advances by the
                // file's full size in the final stage.
                if (reportProgress)
                {
                    Interlocked.Add(ref _processedFileSize, file.Size);
                    DetectDuplicatesProgress();
                }
            }


            file.FileHash = result;
            return result;
        }
    }
}
