/*
 * Runs a file-shredding job in the background and reports progress and the outcome as events,
 * which are also passed to the client through SendEvent. Shred starts one job at a time on a
 * thread-pool task, and Cancel sets a shared flag and tells the shredder to stop. The job checks
 * access to the requested paths and expands them into a full file and folder list. It shreds files
 * before folders, then trims the SSD drives. After the try block it calls Finish and raises
 * ShredFinished, which splits the entries into deleted and remaining by their final reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Disk;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using DryIocAttributes;
using Serilog;
using FileDeletionStatus = Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments.DeletionError;


namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    [ExportEx(typeof(IFileShredderServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public class FileShredderServiceHost : HostBaseService, IFileShredderServiceHost
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IDiskInfoBackend _diskInfo;
        private readonly IShredderFilesAndAccess _filesAndAccess;
        private readonly IShredderImplementation _shredder;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileShredderServiceHost>();
        /// <summary>
        /// The shredding loops on the worker thread read this flag. Cancel sets it, and it is
        /// cleared only when Shred starts a new job.
        /// </summary>
        private bool _cancel;
        private Task _task;

        public FileShredderServiceHost(IHostCommunicationService communicationService,
            ITaskRunner taskRunner, IDiskInfoBackend diskInfo, IShredderFilesAndAccess filesAndAccess,
            IShredderImplementation shredder) : base(communicationService)
        {
            _taskRunner = taskRunner;
            _diskInfo = diskInfo;
            _filesAndAccess = filesAndAccess;
            _shredder = shredder;
            // Each raised event is also sent to the client under the event's own name, so local
            // handlers and the remote client get the same notifications.
            ShredProgress += (sender, args) => SendEvent(nameof(ShredProgress), args);
            ShredFinished += (sender, args) => SendEvent(nameof(ShredFinished), args);
        }

        protected override Type ClientServiceType => typeof(IFileShredderServiceClient);

        public event FinishedEventHandler ShredFinished;
        public event ProgressEventHandler ShredProgress;

        public DefaultResponse Cancel()
        {
            _cancel = true;
            _shredder.Cancel();
            return new DefaultResponse { Response = EResponse.Success };
        }

        public DefaultResponse Shred(FileShredderArgs args)
        {
            // A task that is still running blocks a new job. With no task yet, `null == false` is
            // false, and a completed task gives false too, so in both cases a new job starts.
            if (_task?.IsCompleted == false)
                return new DefaultResponse { Response = EResponse.InProgress };
            _cancel = false;
            _task = _taskRunner.RunOnThreadPoolThread(() => ShredderTask(args));
            return new DefaultResponse { Response = EResponse.Working };
        }

        private void ShredderTask(FileShredderArgs args)
        {
            var allResults = new List<RemainingEntry>();
            try
            {
                //init access
                var access = _filesAndAccess.Prepare(args.FileNames, args.DeleteHiddenItems, args.SessionId);
                // Paths whose Access value is nonzero become remaining entries, with that Access
                // value as their reason.
                var foldersInUse = access.Folders.Where(p => p.Access != 0).Select(p => new RemainingEntry { Path = p.Path, Reason = p.Access });
                var filesInUse = access.Files.Where(p => p.Access != 0).Select(p => new RemainingEntry { Path = p.Path, Reason = p.Access });

                var fullList = _filesAndAccess.Expand(access, args.DeleteHiddenItems, args.SessionId);

                // Every expanded path starts out marked InUse. Its reason is replaced by the
                // shredder's result when it is processed, so paths skipped because of a cancel
                // stay in the remaining list.
                allResults = foldersInUse.Union(filesInUse).Union(
                        fullList.Folders.Select(f => new RemainingEntry { Path = f, Reason = Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments.DeletionError.InUse }))
                    .Union(fullList.Files.Select(f => new RemainingEntry { Path = f, Reason = Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments.DeletionError.InUse }))
                    .ToList();

                _shredder.Init(args.DeletionMethod, fullList.AccumulatedFileSize);
                EventHandler<FileShredderProgressEventArgs> progressHandler = (sender, e) => ShredProgress?.Invoke(this, e);
                _shredder.OnProgress += progressHandler;
                // Where is evaluated lazily, so _cancel is checked before each file. A cancel
                // stops the rest of the list after the current file. Each result overwrites the
                // reason of every entry with the same path.
                fullList.Files.Where(f => !_cancel).ForEach(f =>
                {
                    var res = _shredder.ShredFile(f, args.DeleteHiddenItems, args.SessionId);
                    allResults.Where(r => r.Path == f).ForEach(r => r.Reason = res.Result);
                });

                fullList.Folders.Where(f => !_cancel).ForEach(f =>
                {
                    var res = _shredder.ShredFolder(f, args.DeleteHiddenItems, args.SessionId);
                    allResults.Where(r => r.Path == f).ForEach(r => r.Reason = res.Result);
                });

                // Removing the handler keeps a later job from adding a second forwarder to the
                // same shredder.
                _shredder.OnProgress -= progressHandler;

                // Progress is reported as 0.99 before the SSD trim runs. Completion is signalled
                // only by ShredFinished.
                ShredProgress?.Invoke(this, new FileShredderProgressEventArgs
                {
                    CurrentFileName = string.Empty,
                    Progress = 0.99
                });
                // The trim targets are the unique SSD drives chosen from the paths originally
                // requested, not from the expanded list.
                _shredder.Trim(_diskInfo.SelectUniqueSSDDrives(args.FileNames));
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed so that Finish and ShredFinished below
                // still run. Entries not yet processed keep their earlier reason.
                _logger.Error(e, "ShredderTask failed unexpectedly");
            }
            _shredder.Finish();
            // Entries whose reason is None count as deleted and are returned as paths only. All
            // other entries are returned with their reason.
            ShredFinished?.Invoke(this, new FileShredderFinishedEventArgs
            {
                DeletedFilesAndFolders = allResults.Where((RemainingEntry r) => { return r.Reason == FileDeletionStatus.None; }).Select((RemainingEntry r) => { return r.Path; }).ToList(),
                RemainingFilesAndFolders = allResults.Where(r => r.Reason != FileDeletionStatus.None).ToList(),
                UsedShredderMethod = args.DeletionMethod
            });
        }
    }
}
