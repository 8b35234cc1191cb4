/*
 * Finds duplicate files in selected folders and stores the result in the duplicate-files database.
 * Run takes search paths and file types from the process command line when they appear there, and
 * otherwise from the stored "SearchPaths" and "FileTypes" collections. It runs the backend, echoes
 * the backend's progress to standard output and replaces the "ResultItems" collection. Once the
 * database is opened, every return from Run goes through the finally block that releases it,
 * including invalid input and failures. The "/Test" switch never opens the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.DuplicateFileScanner)]
    public sealed class DuplicateFilesScannerTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DuplicateFilesScannerTask>();

        private readonly IDuplicateFileScannerBackend _scannerBackend;
        private readonly IDatabaseProvider _databasesProvider;
        private readonly IEnvironment _environment;

        public DuplicateFilesScannerTask(IDuplicateFileScannerBackend scannerBackend, IDatabaseProvider databasesProvider, IEnvironment environment)
        {
            _scannerBackend = scannerBackend;
            _databasesProvider = databasesProvider;
            _environment = environment;
        }

        public int Run(string[] args)
        {
            var ignoreSmallFiles = args.Contains("/IgnoreSmallFiles");

            // Returns before the database is opened, so a test run needs no stored settings and
            // leaves stored results untouched.
            if (args.Contains("/Test"))
            {
                EmulateScan();
                return (int) ExitCodes.Ok;
            }

            var databaseService = _databasesProvider.GetDatabase(DatabaseType.DuplicateFiles, false);

            try
            {
                var searchPaths = GetSearchPaths(databaseService);
                var types = GetFileTypes(databaseService);

                // An empty path list can also come from every checked entry failing to resolve,
                // because GetSearchPaths only logs those failures as warnings.
                if(!searchPaths.Any() || !types.Any())
                {
                    _logger.Error("Invalid SearchPath and/or FileTypes");
                    return (int)ExitCodes.InvalidArgs;
                }

                // The handler is attached only around GetDuplicates, and each backend progress
                // report becomes a "Progress:" line on standard output.
                _scannerBackend.OnProgress += ScannerBackendOnProgress;

                var duplicates = _scannerBackend.GetDuplicates(searchPaths, types, new List<string>(), ignoreSmallFiles);

                _scannerBackend.OnProgress -= ScannerBackendOnProgress;

                _logger.Debug("Duplicate files found: {Count}", duplicates.Count);

                // Results from any earlier scan are deleted before this scan's list is written. A
                // failure in either call lands in the catch and returns Error.
                databaseService.DeleteCollection("ResultItems");
                databaseService.CreateOrRewriteCollection("ResultItems", duplicates);

                return (int)ExitCodes.Ok;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to scan for duplicate files");
                return (int)ExitCodes.Error;
            }
            finally
            {
                _databasesProvider.ReleaseDatabase(DatabaseType.DuplicateFiles);
            }
        }

        public void Cancel()
        {
            _scannerBackend.Cancel();
        }

        /// <summary>
        /// Keeps only checked entries. A Custom entry contributes its stored Path as is, and any
        /// other folder goes through ResolvePath. An entry that throws is logged as a warning and
        /// skipped, so the remaining entries still count.
        /// </summary>
        private List<string> GetSearchPaths(IEnumerable<PathSelectionItem> pathSelection)
        {
            var paths = new List<string>();

            foreach (var searchPath in pathSelection)
            {
                if (searchPath.IsChecked)
                {
                    try
                    {
                        var resolvedPath = searchPath.Folder == KnownFolder.Custom ? searchPath.Path : ResolvePath(searchPath.Folder);

                        paths.Add(resolvedPath);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warning(ex, "{Message}", ex.Message);
                    }
                }
            }

            return paths;
        }

        /// <summary>
        /// MyDownloads is built from the user profile plus "Downloads" because
        /// Environment.SpecialFolder has no Downloads member, and Personal is the documents folder.
        /// Any other value, including Custom, throws ArgumentOutOfRangeException, which
        /// GetSearchPaths catches per entry.
        /// </summary>
        private string ResolvePath(KnownFolder folder)
        {
            string path;

            switch (folder)
            {
                case KnownFolder.MyDownloads:
                    path = _environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = System.IO.Path.Combine(path, "Downloads");
                    break;

                case KnownFolder.MyDocuments:
                    path = _environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    break;

                case KnownFolder.MyPictures:
                    path = _environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    break;

                case KnownFolder.MyMusic:
                    path = _environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                    break;

                case KnownFolder.MyVideos:
                    path = _environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(folder), $"{folder} is unsupported folder");
            }

            return path;
        }

        /// <summary>
        /// The work runs on a pool thread, but Wait blocks the caller. Run therefore returns only
        /// after both lines, 10 and then 100 about 100 ms later, have been written.
        /// </summary>
        private void EmulateScan()
        {
            System.Threading.Tasks.Task.Run(
                () =>
                {
                    ScannerBackendOnProgress(this, 10);
                    System.Threading.Thread.Sleep(100);
                    ScannerBackendOnProgress(this, 100);
                }).Wait();
        }

        private void ScannerBackendOnProgress(object sender, double progress)
        {
            Console.Out.WriteLine($"Progress:{progress}");
        }

        /// <summary>
        /// Splits the whole process command line on single spaces and takes the first token that
        /// starts with name. It drops name plus one separator character and splits the rest on ';'.
        /// For "SearchPaths=C:\a;D:\b" it yields "C:\a" and "D:\b". A value ends at the first
        /// space, and the result is null if no token starts with name.
        /// </summary>
        private IEnumerable<string> GetCommandLineParameter(string name)
        {
            return Environment.CommandLine.Split(' ').FirstOrDefault(a => a.StartsWith(name))?.Substring(name.Length + 1).Split(';');
        }

        /// <summary>
        /// Returned by Run as its integer result: 0 for success or test mode, 1 when the scan
        /// throws, and 2 when no paths or file types are available.
        /// </summary>
        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }

        /// <summary>
        /// The command line wins whenever the text "SearchPaths" appears anywhere in it. Otherwise
        /// the checked entries of the stored collection are resolved.
        /// </summary>
        private List<string> GetSearchPaths(IDatabaseService databaseService)
        {
            if (Environment.CommandLine.Contains("SearchPaths"))
            {
                return GetCommandLineParameter("SearchPaths").ToList();
            }
            var pathSelection = databaseService.GetCollection<PathSelectionItem>("SearchPaths");

            return GetSearchPaths(pathSelection);
        }

        private List<KnownFileType> GetFileTypes(IDatabaseService databaseService)
        {
            if (Environment.CommandLine.Contains("FileTypes"))
            {
                // Each name must exactly match a KnownFileType member, because Enum.Parse is
                // case-sensitive here. An unknown name throws, and Run turns that into Error.
                return GetCommandLineParameter("FileTypes").Select(v => (KnownFileType)Enum.Parse(typeof(KnownFileType), v)).ToList();
            }
            return databaseService
                .GetCollection<FileTypeSelectionItem>("FileTypes")
                .Where(item => item.IsChecked)
                .Select(item => item.FileType)
                .ToList();
        }
    }
}
