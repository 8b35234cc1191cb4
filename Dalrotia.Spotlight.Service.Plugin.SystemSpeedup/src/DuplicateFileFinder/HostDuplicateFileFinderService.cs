/*
 * Runs a duplicate file scan in a separate worker process, serves the stored results and settings
 * from the duplicate files database, and deletes the files the user selected. StartScan and
 * StartClean refuse to start while _isBusy is set, reset progress to 0 and do their work on a
 * thread pool thread, so they return at once. Progress comes from smooth progress ticks, from the
 * worker's output lines and from the deletion loop. All of it passes through RaiseProgressChanged
 * or OnSmoothProgressChanged into the ProgressChanged event, which the constructor forwards to the
 * client. Cancel asks the worker to stop through its standard input and terminates it if the run
 * is still busy one second later. Each database access pairs GetDatabase with ReleaseDatabase, and
 * some releases are delayed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.SmoothProgress;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    /// <summary>
    /// Service part of the "Duplicate file finder" feature. Implements the interface
    /// screen must use to enumerate, select/deselect and delete duplicate files.
    /// The actual scanning process is executed in a helper worker process.
    /// </summary>
    [ExportEx(typeof(IDuplicateFileFinderServiceHost))]
    public sealed class HostDuplicateFileFinderService : HostBaseService, IDuplicateFileFinderServiceHost
    {
        #region Fields

        private readonly IDatabaseProvider _dbProvider;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostDuplicateFileFinderService>();
        private readonly IWorkerProcessFactory _workerProcessFactory;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Passed to ReleaseDatabase after GetDuplicateFiles, SelectFile and LoadSettings' search
        /// path read; SaveSettings uses the overload without a delay, and other GetDbCollection
        /// reads pass TimeSpan.Zero.
        /// </summary>
        private readonly TimeSpan _releaseDelay = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Created anew by each StartScan and set back to null by StopSmoothProgress under
        /// _progressSyncObject, so null means no provider is running.
        /// </summary>
        private SmoothProgressProvider _smoothProgressProvider;
        /// <summary>
        /// Holds the scan's worker from creation until DisposeOfWorkerProcess; it is read and
        /// written only under _workerProcessSyncObject.
        /// </summary>
        private Maybe<IWorkerProcess> _workerProcess;
        /// <summary>
        /// Set by StartScan and StartClean; cleared in their finally blocks and in
        /// OnWorkerProcessExited.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Set by Cancel; DeleteFiles checks it after each file, and Cancel refuses a second cancel
        /// while it is set.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Highest progress of the current run, from 0 to 100; StartScan and StartClean reset it to
        /// 0.
        /// </summary>
        private double _progress;
        private readonly object _progressSyncObject = new object();
        private readonly object _workerProcessSyncObject = new object();

        #endregion

        #region Constructors

        public HostDuplicateFileFinderService(IHostCommunicationService communicationService,
            IWorkerProcessFactory workerProcessFactory,
            IFileSystemBackend fileSystemBackend,
            IDatabaseProvider dbProvider,
            ITaskRunner taskRunner)
           : base(communicationService)
        {
            _workerProcessFactory = workerProcessFactory;
            _fileSystemBackend = fileSystemBackend;
            _dbProvider = dbProvider;
            _taskRunner = taskRunner;

            // Every ProgressChanged raised here is also sent to the client as an event named
            // "ProgressChanged".
            ProgressChanged += (sender, response) => { SendEvent(nameof(ProgressChanged), response); };
        }

        #endregion

        #region Properties

        protected override Type ClientServiceType => typeof(IDuplicateFileFinderServiceClient);

        #endregion

        #region Events

        public event EventHandler<DuplicateFileFinderProgressResponseArgs> ProgressChanged;

        #endregion

        #region Implementation of IDuplicateFileFinderServiceHost

        /// <summary>
        /// Returns Success as soon as the pool thread is queued; the scan itself runs there and
        /// blocks that thread until the worker exits.
        /// </summary>
        public DefaultResponse StartScan(DuplicateFileFinderStartScanArgs args)
        {
            if(_isBusy)
            {
                return new DefaultResponse { Response = EResponse.ActionInProgress };
            }

            _isBusy = true;
            _cancelled = false;

            _logger.Debug("Starting scan for duplicate files...");

            _progress = 0;
            // The Started event below goes out with progress 0 before the pool thread starts the
            // provider.
            _smoothProgressProvider = new SmoothProgressProvider();
            RaiseProgressChanged(EResponse.Started);

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                // The handler is attached before Run so that no tick is lost.
                _smoothProgressProvider.ProgressChanged += OnSmoothProgressChanged;
                _smoothProgressProvider.Run();

                RaiseProgressChanged(EResponse.StatusBusy, 0);

                try
                {
                    // CreateParameters turns the args into the worker's argument string, such as
                    // "DuplicateFileFinder /IgnoreSmallFiles".
                    var process = _workerProcessFactory.Create(CreateParameters(args));

                    // Stored under the lock so that Cancel can signal or terminate the worker
                    // while StartAndWaitForExit is blocking.
                    lock(_workerProcessSyncObject)
                    {
                        _workerProcess = process.AsMaybe();
                    }

                    // Handlers are attached before the worker starts; DisposeOfWorkerProcess
                    // detaches them again when the worker exits.
                    process.OutputDataReceived += OnWorkerProcessOutputDataReceived;
                    process.Exited += OnWorkerProcessExited;
                    process.StartAndWaitForExit();
                }
                finally
                {
                    // OnWorkerProcessExited also clears _isBusy and raises Idle at 100, so the client
                    // may receive Idle twice. A worker that cannot be created or started ends the scan
                    // here too.
                    _isBusy = false;
                    RaiseProgressChanged(EResponse.Idle);
                }

                _logger.Debug("Finished scan for duplicate files.");
            });

            return new DefaultResponse { Response = EResponse.Success };
        }

        /// <summary>
        /// Deletes every file marked as selected in the stored results; progress goes 1 before
        /// reading the database, 2 before deleting, then the share of files handled.
        /// </summary>
        public DefaultResponse StartClean()
        {
            if(_isBusy)
            {
                return new DefaultResponse { Response = EResponse.ActionInProgress };
            }

            _isBusy = true;
            _cancelled = false;

            _logger.Debug("Starting deleting duplicate files...");

            // The scan's smooth progress is stopped first, so its ticks cannot raise the reset value.
            StopSmoothProgress();
            // Reset after the scan's provider is stopped and before the pool thread starts, so the
            // clean's values begin from 0.
            _progress = 0;

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                try
                {
                    RaiseProgressChanged(EResponse.StatusBusy, 1);

                    var fileNames = GetSelectedFileNames();

                    DeleteFiles(fileNames);
                }
                finally
                {
                    _isBusy = false;

                    StopSmoothProgress();
                    // Idle is reported with 100 whether the deletion finished, was cancelled or
                    // threw.
                    RaiseProgressChanged(EResponse.Idle, 100);

                    _logger.Debug("Finished deleting duplicate files`");
                }
            });

            return new DefaultResponse { Response = EResponse.Success };
        }

        /// <summary>
        /// Fails when nothing is running or a cancel is already under way. During a clean there is
        /// normally no worker, so the _cancelled flag is what stops DeleteFiles.
        /// </summary>
        public DefaultResponse Cancel()
        {
            if(!_isBusy || _cancelled)
            {
                _logger.Error("Cannot cancel duplicate file scan. Busy: {IsBusy} Cancelled: {Cancelled}", _isBusy, _cancelled);
                return new DefaultResponse { Response = EResponse.Failed };
            }

            _logger.Debug("Duplicate files scan is cancelled.");

            lock(_workerProcessSyncObject)
            {
                // The worker is first asked to stop by writing "cancel" to its standard input.
                _workerProcess.MatchSome(proc => proc.WriteToStandardInput("cancel"));
            }

            _cancelled = true;

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                StopSmoothProgress();

                // The worker gets one second to exit by itself; if OnWorkerProcessExited has not
                // cleared _isBusy by then, the worker is terminated.
                System.Threading.Thread.Sleep(1000);

                if(_isBusy)
                {
                    lock(_workerProcessSyncObject)
                    {
                        _workerProcess.MatchSome(proc => proc.Terminate());
                    }
                }
            });

            // Canceled is raised at once with the current progress; Idle follows when the scan or
            // clean thread ends.
            RaiseProgressChanged(EResponse.Canceled);

            return new DefaultResponse { Response = EResponse.Canceled };
        }

        /// <summary>
        /// Returns the whole ResultItems collection without any filtering.
        /// </summary>
        public GetDuplicateFilesResponse GetDuplicateFiles()
        {
            var db = _dbProvider.GetDatabase(DatabaseType.DuplicateFiles);

            try
            {
                return new GetDuplicateFilesResponse
                {
                    Response = EResponse.Success,
                    DuplicateFiles = db.GetCollection<DuplicateFileGroup>("ResultItems")
                };
            }
            finally
            {
                _dbProvider.ReleaseDatabase(DatabaseType.DuplicateFiles, _releaseDelay);
            }
        }

        /// <summary>
        /// Finds the group by GroupId and the file by FileId, sets IsSelected and writes the whole
        /// group back. An unknown group id or file id fails without writing anything.
        /// </summary>
        public DefaultResponse SelectFile(DuplicateFileFinderSelectArgs args)
        {
            var db = _dbProvider.GetDatabase(DatabaseType.DuplicateFiles);

            try
            {
                var group = db.Find<DuplicateFileGroup>("ResultItems", item => item.Id == args.GroupId);

                if(!group.Any())
                {
                    _logger.Error("Failed to select a duplicate file: group with requested id is not found in the db");
                    return new DefaultResponse { Response = EResponse.Failed };
                }

                // If several groups share the id, only the first one found is changed.
                var file = group[0].Files.FirstOrDefault(item => item.Id == args.FileId);

                if(file == null)
                {
                    _logger.Error("Failed to select a duplicate file: file with requested id is not found in the db");
                    return new DefaultResponse { Response = EResponse.Failed };
                }

                file.IsSelected = args.IsSelected;

                db.UpdateOrInsert("ResultItems", group[0]);
            }
            finally
            {
                _dbProvider.ReleaseDatabase(DatabaseType.DuplicateFiles, _releaseDelay);
            }

            return new DefaultResponse { Response = EResponse.Success };
        }

        public DefaultResponse GetStatus()
        {
            return new DefaultResponse { Response = _isBusy ? EResponse.StatusBusy : EResponse.Idle };
        }

        /// <summary>
        /// Falls back to defaults when nothing is stored, and these defaults are not saved here.
        /// The default search paths are every KnownFolder except None, marked as predefined and
        /// existing. The default file types are every KnownFileType, all checked.
        /// </summary>
        public DuplicateFileFinderSettingsResponse LoadSettings()
        {
            var paths = GetDbCollection<PathSelectionItem>("SearchPaths", true).ToList();

            if(!paths.Any())
            {
                paths = EnumValues.GetAll<KnownFolder>()
                    .Where(folder => folder != KnownFolder.None)
                    .Select(folder => new PathSelectionItem
                    {
                        Folder = folder,
                        IsPredefined = true,
                        Exists = true
                    })
                    .ToList();
            }
            else
            {
                // Known folders are treated as existing; only custom paths, those with Folder
                // None, are checked on disk.
                paths.ForEach(item => item.Exists = item.Folder != KnownFolder.None || _fileSystemBackend.DirectoryExists(item.Path));
            }

            var fileTypes = GetDbCollection<FileTypeSelectionItem>("FileTypes", false).ToList();

            if(!fileTypes.Any())
            {
                fileTypes = EnumValues.GetAll<Common.Interface.KnownFileType>()
                    .Select(fileType => new FileTypeSelectionItem
                    {
                        FileType = fileType,
                        IsChecked = true
                    })
                    .ToList();
            }

            return new DuplicateFileFinderSettingsResponse
            {
                Response = EResponse.Success,
                SearchPaths = paths,
                FileTypes = fileTypes
            };
        }

        /// <summary>
        /// A null list leaves its stored collection unchanged; a non-null list replaces it after
        /// every item's Id is set to 0.
        /// </summary>
        public DefaultResponse SaveSettings(DuplicateFileFinderSettingsArgs args)
        {
            var db = _dbProvider.GetDatabase(DatabaseType.DuplicateFiles);

            try
            {
                if(args.SearchPaths != null)
                {
                    args.SearchPaths.ForEach(item => item.Id = 0);
                    db.CreateOrRewriteCollection("SearchPaths", args.SearchPaths);
                }

                if(args.FileTypes != null)
                {
                    args.FileTypes.ForEach(item => item.Id = 0);
                    db.CreateOrRewriteCollection("FileTypes", args.FileTypes);
                }
            }
            finally
            {
                _dbProvider.ReleaseDatabase(DatabaseType.DuplicateFiles);
            }

            return new DefaultResponse { Response = EResponse.Success };
        }

        #endregion

        /// <summary>
        /// Disposes only a provider that StopSmoothProgress has not already set to null.
        /// </summary>
        public void Dispose()
        {
            _smoothProgressProvider?.Dispose();
        }

        #region Private methods

        /// <summary>
        /// Fills the gaps between the worker's real updates with timed values, and Math.Max keeps
        /// them from going back below a real value. Values from 99.99 up are never sent from here;
        /// the Idle event at the end carries 100.
        /// </summary>
        private void OnSmoothProgressChanged(object sender, ProgressEventArgs e)
        {
            lock(_progressSyncObject)
            {
                _progress = Math.Max(_progress, e.Progress);
            }

            if(_progress < 99.99)
            {
                // 100% should not be sent to avoid de-sync between client and service
                ProgressChanged?.Invoke(this, new DuplicateFileFinderProgressResponseArgs
                {
                    Status = EResponse.StatusBusy,
                    Progress = _progress
                });
            }
        }

        /// <summary>
        /// Flattens all groups into the full names of their selected files, so groups {a selected,
        /// b} and {c selected} give [a, c]. Any exception yields an empty list, and the clean then
        /// deletes nothing.
        /// </summary>
        private List<string> GetSelectedFileNames()
        {
            try
            {
                return GetDbCollection<DuplicateFileGroup>("ResultItems", false)
                    .SelectMany(item => item.Files.Where(it => it.IsSelected), (group, file) => file.FullFileName)
                    .ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Counts successful deletions apart from attempts and logs both numbers at the end. An
        /// empty list skips the loop, so the division below never sees a zero count.
        /// </summary>
        private void DeleteFiles(List<string> fileNames)
        {
            _logger.Debug("Total files to delete: {Count}", fileNames.Count);

            RaiseProgressChanged(EResponse.StatusBusy, 2);

            var total = 0;
            var fileCount = 0;
            double progress = 2;

            foreach(var fileName in fileNames)
            {
                if(_fileSystemBackend.DeleteFile(fileName))
                {
                    fileCount++;
                }

                total++;

                // The cancel check comes after the deletion, so the file being handled is still
                // deleted and counted.
                if(_cancelled)
                {
                    break;
                }

                // Progress is raised only when it is above the last value, starting from 2. With
                // 100 files, the first two files give 1 and 2 and raise nothing, and the third
                // raises 3. With 4 files the values are 25, 50, 75 and 100.
                var currentProgress = total * 100.0 / fileNames.Count;

                if(currentProgress > progress)
                {
                    progress = currentProgress;
                    RaiseProgressChanged(EResponse.StatusBusy, progress);
                }
            }

            _logger.Debug("Selected duplicates deleted: {FilesDeleted} of {Count}.", fileCount, fileNames.Count);
        }

        /// <summary>
        /// Raised when the worker exits. It releases the worker, clears _isBusy and reports Idle at
        /// 100, before StartScan's finally block reports Idle again.
        /// </summary>
        private void OnWorkerProcessExited(object sender, EventArgs args)
        {
            DisposeOfWorkerProcess();

            _isBusy = false;

            RaiseProgressChanged(EResponse.Idle, 100);
        }

        /// <summary>
        /// Only lines with exactly one colon are used, and the part after it must parse as a double
        /// under the current culture. For example, "x:42.5" reports 42.5, while "a:b:1" and empty
        /// lines are ignored.
        /// </summary>
        private void OnWorkerProcessOutputDataReceived(object sender, DataReceivedEventArgs args)
        {
            if(string.IsNullOrEmpty(args.Data))
                return;

            var data = args.Data.Split(':');

            if(data.Length != 2)
                return;

            if(!double.TryParse(data[1], out var progress))
                return;

            RaiseProgressChanged(EResponse.StatusBusy, progress);
        }

        /// <summary>
        /// The handlers are detached before Dispose so the released worker raises nothing more
        /// here. Setting None keeps Cancel from reaching a disposed worker.
        /// </summary>
        private void DisposeOfWorkerProcess()
        {
            lock(_workerProcessSyncObject)
            {
                _workerProcess.MatchSome(
                    process =>
                    {
                        process.OutputDataReceived -= OnWorkerProcessOutputDataReceived;
                        process.Exited -= OnWorkerProcessExited;
                        process.Dispose();
                        _workerProcess = Maybe<IWorkerProcess>.None;
                    });
            }
        }

        private string CreateParameters(DuplicateFileFinderStartScanArgs args)
        {
            // The enum member's name is the first argument, and options are appended after a
            // space.
            var parameters = WorkerTaskId.DuplicateFileFinder.ToString();

            if(args.IgnoreSmallFiles)
            {
                parameters += " /IgnoreSmallFiles";
            }

            return parameters;
        }

        /// <summary>
        /// The database is released before the result is returned. Without a condition the whole
        /// collection is read; otherwise Find filters it.
        /// </summary>
        private List<T> GetDbCollection<T>(string collectionName, bool delayedRelease, System.Linq.Expressions.Expression<Func<T, bool>> condition = null)
        {
            var db = _dbProvider.GetDatabase(DatabaseType.DuplicateFiles);
            var result = condition == null ? db.GetCollection<T>(collectionName) : db.Find<T>(collectionName, condition);

            _dbProvider.ReleaseDatabase(DatabaseType.DuplicateFiles, delayedRelease ? _releaseDelay : TimeSpan.Zero);

            return result;
        }

        /// <summary>
        /// Called from the request thread, the run's pool thread and the worker's output handler.
        /// The lock covers only the update, and the event reads _progress after leaving it.
        /// </summary>
        private void RaiseProgressChanged(EResponse status, double progress = 0)
        {
            lock(_progressSyncObject)
            {
                // Progress only ever grows: a lower value is ignored and the event carries the
                // highest value so far. Only StartScan and StartClean reset it to 0, so a call with
                // the default 0, such as Idle, still reports the last progress reached.
                _progress = Math.Max(_progress, progress);
            }

            ProgressChanged?.Invoke(this, new DuplicateFileFinderProgressResponseArgs { Status = status, Progress = _progress });
        }

        /// <summary>
        /// Detaches, stops and clears the provider under the progress lock; once the field is null,
        /// further calls return at once.
        /// </summary>
        private void StopSmoothProgress()
        {
            lock(_progressSyncObject)
            {
                if(_smoothProgressProvider == null)
                {
                    return;
                }

                _smoothProgressProvider.ProgressChanged -= OnSmoothProgressChanged;
                _smoothProgressProvider.Stop();
                _smoothProgressProvider = null;
            }
        }

        #endregion
    }
}
