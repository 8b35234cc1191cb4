/*
 * Keeps the scheduler's tasks in an in-memory dictionary keyed by task id, and writes that
 * dictionary back to the database. The dictionary is loaded lazily from the SchedulerTasksV2
 * collection on first access, with the task corrector repairing schedules and run times. Every
 * read and change takes the same lock. Each successful add, update or remove rewrites the whole
 * collection and then flushes the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISchedulerTaskStorage))]
    internal class SchedulerTaskStorage : ISchedulerTaskStorage
    {
        /// <summary>
        /// This is the same collection name that the startup migration fills from the old table, so
        /// migrated tasks are what gets loaded here.
        /// </summary>
        public const string TasksDbTableName = SchedulerCollectionMigration.TasksDbTableName;

        private readonly ISecureDatabaseService _databaseService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerTaskStorage>();
        private readonly object _locker = new object();
        private readonly ISchedulerTaskCorrector _taskCorrector;
        /// <summary>
        /// The default Lazy mode runs LoadTasks only once, even when first touched from several
        /// threads.
        /// </summary>
        private readonly Lazy<Dictionary<Guid, SchedulerTask>> _tasks;

        public Maybe<SchedulerTask> this[Guid taskId]
        {
            get
            {
                lock (_locker)
                {
                    return Tasks.GetValueOrNone(taskId);
                }
            }
        }

        private IDictionary<Guid, SchedulerTask> Tasks => _tasks.Value;

        public SchedulerTaskStorage(ISecureDatabaseService databaseService, ISchedulerTaskCorrector taskCorrector)
        {
            _databaseService = databaseService;
            _taskCorrector = taskCorrector;
            _tasks = new Lazy<Dictionary<Guid, SchedulerTask>>(LoadTasks);
        }

        public bool Contains(Guid taskId)
        {
            lock (_locker)
            {
                return Tasks.ContainsKey(taskId);
            }
        }

        public void TryAdd(SchedulerTask task)
        {
            Guard.NotNull(task, nameof(task));

            lock (_locker)
            {
                // Contains takes the same lock again. Monitor locks are re-entrant on the same
                // thread, so this nested call does not block.
                if (Contains(task.TaskId))
                {
                    _logger.Information("Cannot add an already existing task  {TaskId} ({Name}) with executor {ExecutorId}",
                        task.TaskId,
                        task.Name,
                        task.ExecutorId);
                    return;
                }

                _logger.Information("Adding task {TaskId} ({Name}) with executor {ExecutorId}. Next run will be {DateTime} ({CatchMissed})",
                    task.TaskId,
                    task.Name,
                    task.ExecutorId,
                    task.NextRun.ToLocalTime(),
                    task.Schedule.CatchMissed);

                Tasks.Add(task.TaskId, task);
                // Every change persists the full task set immediately; nothing is batched.
                Save();
            }
        }

        public void TryUpdate(SchedulerTask task)
        {
            Guard.NotNull(task, nameof(task));

            lock (_locker)
            {
                if (!Contains(task.TaskId))
                {
                    _logger.Information("Cannot update a non-existing task  {TaskId} ({Name}) with executor {ExecutorId}",
                        task.TaskId,
                        task.Name,
                        task.ExecutorId);
                    return;
                }

                _logger.Information("Adding task {TaskId} ({Name}) with executor {ExecutorId}. Next run will be {DateTime} ({CatchMissed})",
                    task.TaskId,
                    task.Name,
                    task.ExecutorId,
                    task.NextRun.ToLocalTime(),
                    task.Schedule.CatchMissed);

                Tasks[task.TaskId] = task;
                Save();
            }
        }

        public bool Remove(Guid taskId)
        {
            lock (_locker)
            {
                // A missing id returns false and skips the save, so the database is only rewritten
                // when something was removed.
                if (!Tasks.Remove(taskId))
                {
                    _logger.Information("Couldn't remove task {TaskId}. Perhaps it does not exist", taskId);
                    return false;
                }

                _logger.Information("Removed existing task {TaskId}", taskId);
                Save();
                return true;
            }
        }

        public IEnumerator<SchedulerTask> GetEnumerator()
        {
            lock (_locker)
            {
                // Copying the values to a list lets callers enumerate after the lock is released
                // without being affected by later changes to the dictionary. The task objects
                // themselves are still shared.
                return Tasks.Values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Save()
        {
            lock (_locker)
            {
                // CorrectTimeStamps changes the stored tasks in place, so their Unix-second fields
                // stay in step with NextRun and LastRun.
                var tasksToSave = Tasks.Values
                    .Select(_taskCorrector.CorrectTimeStamps)
                    .ToArray();
                
                _logger.Verbose("Saving {Count} tasks into database", tasksToSave.Length);
                _databaseService.CreateOrRewriteCollection(TasksDbTableName, tasksToSave);
            }
            
            // The flush runs outside the lock, so other storage calls can proceed while it runs.
            _databaseService.Flush();
        }

        private Dictionary<Guid, SchedulerTask> LoadTasks()
        {
            // DistinctBy keeps only the first task for each id, which prevents ToDictionary from
            // throwing on duplicate keys in the stored collection.
            return _databaseService.GetCollection<SchedulerTask>(TasksDbTableName)
                .DistinctBy(task => task.TaskId)
                .Select(_taskCorrector.CorrectSchedule)
                .Select(_taskCorrector.CorrectRunTimes)
                .ToDictionary(task => task.TaskId);
        }
    }
}
