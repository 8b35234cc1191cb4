using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    /// The cleaner the worker runs for the optimizer (CleanerTask): removes the checked items the junk scan stored for the
    /// session, a free licence within the junk limit, and reports the counts the way OptimizerCleanerService reads them.
    /// </summary>
    [ExportEx(typeof(IOptimizerCleanerService), ContractKey = WorkerTaskId.SystemSpeedupCleaner)]
    public class ResultItemsCleanerService : IOptimizerCleanerService
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<ResultItemsCleanerService>(Component.Plugin);
        private readonly IDatabaseProvider _dbProvider;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IJunkLimiter _limiter;
        private readonly ITaskRunner _taskRunner;
        private volatile bool _busy;
        private volatile bool _cancelled;
        private long _checkedItems;
        private long _checkedSize;
        private long _repairedItems;
        private long _repairedSize;

        public ResultItemsCleanerService(IDatabaseProvider dbProvider, IFileSystemBackend fileSystemBackend, IJunkLimiter limiter, ITaskRunner taskRunner)
        {
            _dbProvider = dbProvider;
            _fileSystemBackend = fileSystemBackend;
            _limiter = limiter;
            _taskRunner = taskRunner;
        }

        /// <inheritdoc />
        public event CleanerProgressEventHandler ProgressChanged;

        /// <inheritdoc />
        public event CleanerNewStateEventHandler NewState;

        /// <inheritdoc />
        public DefaultResponse StartRepair(RepairStartRepairArgs args)
        {
            if (_busy)
            {
                return new DefaultResponse { Response = EResponse.Busy };
            }

            _busy = true;
            _cancelled = false;
            _checkedItems = _checkedSize = _repairedItems = _repairedSize = 0;
            _logger.Information("Cleaning session {SessionId} for snapshot {SnapshotId}, paid {IsPaid}", args.SessionId, args.SnapshotId, args.IsPaid);
            NewState?.Invoke(this, Status(EResponse.Starting));

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                try
                {
                    Clean(args.IsPaid);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Cleaning failed");
                }
                finally
                {
                    _busy = false;
                    NewState?.Invoke(this, Status(EResponse.Finished));
                }
            });

            return new DefaultResponse { Response = EResponse.Started };
        }

        /// <inheritdoc />
        public DefaultResponse CancelRepair()
        {
            if (!_busy)
            {
                return new DefaultResponse { Response = EResponse.Error };
            }

            _cancelled = true;
            return new DefaultResponse { Response = EResponse.Finished };
        }

        /// <inheritdoc />
        public RepairStatusResponse GetStatus() =>
            new RepairStatusResponse
            {
                Response = _busy ? EResponse.InProgress : EResponse.Ok,
                CheckedRepairItems = _checkedItems,
                CheckedRepairSize = _checkedSize,
                TotalRepairedItems = _repairedItems,
                TotalRepairedSize = _repairedSize
            };

        private void Clean(bool isPaid)
        {
            List<FileResultItem> items;
            var database = _dbProvider.GetDatabase(DatabaseType.Junk, false);
            try
            {
                // The checked items of each category the scan stored; a category's own checked state stands for all its items.
                items = database.GetCollection<ResultItemsCollectionInfo>(DatabaseHelper.CollectionsListTableName)
                    .Where(collection => collection.ItemType == ResultItemType.File)
                    .SelectMany(collection => database.GetCollection<FileResultItem>(collection.Name)
                        .Where(item => collection.Checked ?? item.Checked))
                    .ToList();
            }
            finally
            {
                _dbProvider.ReleaseDatabase(DatabaseType.Junk);
            }

            _checkedItems = items.Sum(item => item.ItemsCount);
            _checkedSize = items.Sum(item => item.Size);
            _limiter.Init(isPaid ? ResolverMode.Pro : ResolverMode.Free, (ulong)_checkedSize);
            NewState?.Invoke(this, Status(EResponse.InProgress));

            foreach (var item in items)
            {
                if (_cancelled || _limiter.ExceedsLimit(item.Size))
                {
                    break;
                }

                if (Delete(item.FullFileName))
                {
                    _repairedItems += item.ItemsCount;
                    _repairedSize += item.Size;
                }

                ProgressChanged?.Invoke(this, Status(EResponse.InProgress));
            }
        }

        /// <summary>A file or folder counts as removed only when it is gone afterwards.</summary>
        private bool Delete(string path)
        {
            var options = FileOptions.Force | FileOptions.OverrideFileProtection;
            if (_fileSystemBackend.DirectoryExists(path))
            {
                return _fileSystemBackend.DeleteDirectory(path, options) && !_fileSystemBackend.DirectoryExists(path);
            }

            return _fileSystemBackend.DeleteFile(path, options) && !_fileSystemBackend.FileExists(path);
        }

        private CleanerStatusEventArgs Status(EResponse status) =>
            new CleanerStatusEventArgs
            {
                Status = status,
                CheckedRepairItems = _checkedItems,
                CheckedRepairSize = _checkedSize,
                TotalRepairedItems = _repairedItems,
                TotalRepairedSize = _repairedSize
            };
    }
}
