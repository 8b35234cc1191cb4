/*
 * Exposes the scheduler to clients: adding, editing, removing, listing and running tasks, with
 * Editable and Deletable permission checks on edit and delete. The constructor subscribes to the
 * scheduler's TaskExecuted event and builds an unstarted migration task. That task imports old
 * jobs, creates predefined jobs and then updates them. Start starts the scheduler and then the
 * migration, and GetTasks waits for the migration so listings include migrated jobs. Importers and
 * updaters record success in settings, so each one is retried on later starts until it reports
 * success. Executions of tasks that are not internal are forwarded to clients as events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IManagedService), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ISchedulerServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public sealed class HostSchedulerService : HostBaseService, ISchedulerServiceHost, IStartable, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostSchedulerService>();

        private readonly IScheduler _scheduler;
        private readonly IEnumerable<ISchedulerJobsImporter> _importers;
        private readonly IEnumerable<IPredefinedJobsCreator> _predefinedJobsCreators;
        private readonly IEnumerable<IPredefinedJobsUpdater> _predefinedJobsUpdaters;
        private readonly IGlobalSettings _settings;
        private readonly IProductFeatureSet _featureSet;
        /// <summary>
        /// This is a cold Task: nothing runs until Start calls Start on it. GetTasks called earlier
        /// blocks until then, because waiting on an unstarted task does not start it.
        /// </summary>
        private readonly Task _migrations;

        public HostSchedulerService(IHostCommunicationService communicationService,
            IScheduler scheduler,
            IEnumerable<ISchedulerJobsImporter> importers,
            IGlobalSettings settings,
            IProductFeatureSet featureSet,
            IEnumerable<IPredefinedJobsCreator> predefinedJobsCreators,
            IEnumerable<IPredefinedJobsUpdater> predefinedJobsUpdaters) : base(communicationService)
        {
            _scheduler = scheduler;
            _importers = importers;
            _settings = settings;
            _featureSet = featureSet;
            _predefinedJobsCreators = predefinedJobsCreators;
            _predefinedJobsUpdaters = predefinedJobsUpdaters;

            _scheduler.TaskExecuted += SchedulerOnTaskExecuted;

            _migrations = new Task(() =>
            {
                ImportJobs();
                CreatePredefinedJobs();
                UpdatePredefinedJobs();
            });
        }

        protected override System.Type ClientServiceType { get; } = typeof(ISchedulerServiceClient);

        public event EventHandler<SchedulerTaskExecutedArgs>? TaskExecuted;

        public SchedulerAddTaskResponse AddTask(SchedulerAddTaskArgs args)
        {
            // The task's TaskId is read from this object after AddTask. LastRun starts at
            // DateTime.MinValue.
            var task = new SchedulerTask(
                args.Name,
                args.Origin,
                args.Schedule,
                Definitions.Executors[args.Executor],
                args.ExecutorArguments,
                args.Permissions,
                DateTime.MinValue
            );

            // When AddTask returns false, the response is Failure with Guid.Empty, so the caller
            // never receives an id for a task that was not added.
            var isSchedulerRunning = _scheduler.AddTask(task);

            return new SchedulerAddTaskResponse
            {
                Response = isSchedulerRunning ? EResponse.Success : EResponse.Failure,
                TaskId = isSchedulerRunning ? task.TaskId : Guid.Empty
            };
        }

        public DefaultResponse<bool> UpdateTask(SchedulerUpdateTaskArgs args)
        {
            var task = _scheduler.GetTask(args.TaskId);

            // The bitwise test rejects any task without the Editable bit. For example, a task with
            // only Deletable gives None and is refused. Only refusals of existing tasks are
            // logged; an unknown id just returns false.
            if (task == null || (task.Permissions & TaskPermissions.Editable) == TaskPermissions.None)
            {
                if (task != null)
                {
                    _logger.Error(
                        "Failed to change task {Name}, since its permissions are: {Permissions}",
                        task.Name,
                        task.Permissions
                    );
                }

                return new DefaultResponse<bool>(false);
            }

            // The fetched object is modified and then saved with UpdateTask. The caller can
            // replace Permissions, so clearing Editable here makes later edits of this task fail.
            task.Name = args.Name;
            task.Schedule = args.Schedule;
            task.Permissions = args.Permissions;
            task.ExecutorArguments = args.ExecutorArguments;

            return new DefaultResponse<bool>(_scheduler.UpdateTask(task));
        }

        public DefaultResponse<bool> RemoveTask(SchedulerTaskIdArgs args)
        {
            var task = _scheduler.GetTask(args.TaskId);

            // This works like the Editable check, but with the Deletable bit and without logging.
            if (task == null || (task.Permissions & TaskPermissions.Deletable) == TaskPermissions.None)
            {
                return new DefaultResponse<bool>(false);
            }

            return new DefaultResponse<bool>(_scheduler.RemoveTask(args.TaskId));
        }

        public SchedulerGetTasksResponse GetTasks(SchedulerGetTasksArgs args)
        {
            // Blocks until import, creation and update of predefined jobs have finished, so
            // listings include them.
            _migrations.Wait();

            var tasks = _scheduler.Tasks.Where(task => task.Origin == args.Origin).ToList();

            return new SchedulerGetTasksResponse
            {
                Tasks = tasks
            };
        }

        public DefaultResponse<bool> RunTaskNow(SchedulerTaskIdArgs args)
        {
            // No permission check applies here. UpdateSchedule is passed straight to the
            // scheduler.
            return new DefaultResponse<bool>(_scheduler.RunTaskNow(args.TaskId, args.UpdateSchedule));
        }

        public DefaultResponse<bool> SetTaskLastRun(SchedulerSetTaskLastRunArgs args)
        {
            var task = _scheduler.GetTask(args.TaskId);

            if (task == null)
            {
                return new DefaultResponse<bool>(false);
            }

            // No permission check applies. Only LastRun is changed before the task is saved.
            task.LastRun = args.LastRun;

            return new DefaultResponse<bool>(_scheduler.UpdateTask(task));
        }

        public void Start()
        {
            (_scheduler as IStartable)?.Start();
            // The scheduler is started before the migration. Start must run only once, because
            // starting a Task a second time throws InvalidOperationException.
            _migrations.Start();
        }

        public void Dispose()
        {
            try
            {
                // Disposing a Task that has not completed throws, for example when migration is
                // still running or was never started. That exception is caught here and logged at
                // Debug.
                _migrations?.Dispose();
            }
            catch (Exception e)
            {
                _logger.Debug("Failed to dispose the migration task: {Message}", e.Message);
            }
        }

        private void CreatePredefinedJobs()
        {
            _predefinedJobsCreators.ForEach(jobCreator => jobCreator.Create());
        }

        private void UpdatePredefinedJobs()
        {
            foreach (var predefinedJobsUpdater in _predefinedJobsUpdaters)
            {
                // The marker key is the updater's Name plus a suffix; for example, Name "Backup"
                // gives "BackupPredefinedJobsUpdated".
                var markerKey = predefinedJobsUpdater.Name + "PredefinedJobsUpdated";
                var alreadyUpdated = _settings.Read(SettingsSections.SchedulerStates, markerKey, false);

                // Short-circuiting skips Update once the marker is true. The marker is written
                // only when Update returns true, so a failed update runs again on the next start.
                if (!alreadyUpdated && predefinedJobsUpdater.Update())
                {
                    _settings.Write(SettingsSections.SchedulerStates, markerKey, true);
                }
            }
        }

        private void ImportJobs()
        {
            // Contains returns a nullable bool. Both false and null count as disabled, so no
            // importer runs unless the feature is explicitly present.
            if (_featureSet.Contains("SchedulerImporterEnabled") is false or null)
            {
                return;
            }

            foreach (var importer in _importers)
            {
                var isAlreadyImported =
                    _settings.Read(SettingsSections.SchedulerStates, importer.Name + "OldTasksImported", false);

                // Each importer is given a five-minute TimeSpan. Its "OldTasksImported" marker is
                // set only after Import returns true.
                if (!isAlreadyImported && importer.Import(TimeSpan.FromMinutes(5)))
                {
                    _settings.Write(SettingsSections.SchedulerStates, importer.Name + "OldTasksImported", true);
                }
            }
        }

        private void SchedulerOnTaskExecuted(object sender, TaskExecutedEventArgs args)
        {
            var task = _scheduler.GetTask(args.TaskId);
            // Only tasks with Internal origin are suppressed. A task that is no longer found is
            // null and does not match, so its event is still sent.
            if (task is { Origin: TaskOrigin.Internal })
            {
                return;
            }

            // The event is sent under the name of the client interface's TaskExecuted member and
            // carries only the task id.
            SendEvent(
                nameof(ISchedulerServiceClient.TaskExecuted),
                new SchedulerTaskExecutedArgs
                {
                    TaskId = args.TaskId
                }
            );
        }
    }
}
