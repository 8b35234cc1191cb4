/*
 * Runs stored tasks on a schedule. A sleep-resistant timer first fires after the start delay and
 * is restarted with the normal interval after every tick, and each tick picks at most one due task
 * and hands it to the executor whose id matches. The task runs on a thread-pool thread and is
 * waited on up to a timeout. Tasks marked to run when idle wait for an idle-detector event, and
 * tasks set to run once on next reboot run at start if a reboot happened. A watchdog timer reports
 * when ticks stop arriving, and Suspend and Resume gate task selection through a shared skip-until
 * time.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Core.Timer;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Dalrotia.Spotlight.Common.Interface.Scheduler.Definitions;
using static Dalrotia.Spotlight.Common.Utils.ComparableExtensions;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(IScheduler))]
    [ExportEx(typeof(IManagedService))]
    public sealed class Scheduler : IScheduler, IStartStoppable, ISuspendable, IResumable
    {
        /// <summary>
        /// Records how far the most recent timer tick got; the watchdog reports this value when
        /// ticks stop arriving.
        /// </summary>
        public enum SchedulerTimerState
        {
            Unknown,
            Elapsed,
            ReadyToFindTasks,
            BeforeExecuteTask,
            AfterExecuteTask,
            NoTaskAvailable,
            Failed,
        }

        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<Scheduler>();
        /// <summary>
        /// Started with StartDelay in Start and restarted with Interval at the end of every tick.
        /// </summary>
        private readonly ISleepResistantTimer _timer;
        private readonly IPeriodicTimer _watchDogTimer;
        /// <summary>
        /// Searched by ExecutorId for each run; the first executor with a matching id is used.
        /// </summary>
        private readonly ISchedulerExecutor[] _executors;
        private readonly IRebootStateHelper _rebootStateHelper;
        private readonly ISchedulerDefaultTasks _schedulerDefaultTasks;
        private readonly ITaskRunner _taskRunner;
        private readonly ISystemIdleDetector _systemIdleDetector;
        private readonly ISchedulerTaskStorage _taskStorage;
        private readonly ISchedulerConfiguration _configuration;
        private readonly IClock _clock;
        private readonly ISchedulerTaskCleanup _schedulerTaskCleanup;
        private readonly IEventTracker _eventTracker;

        /// <summary>
        /// Holds 0 or 1 so Start and Stop can flip it atomically with Interlocked.CompareExchange.
        /// </summary>
        private int _isStarted;
        /// <summary>
        /// Ticks before this UTC time find no tasks; MaxValue while suspended, MinValue until
        /// Resume first sets it.
        /// </summary>
        private DateTime _skipTasksUntil = DateTime.MinValue;
        /// <summary>
        /// UTC time of the last tick, read by the watchdog; MinValue tells the watchdog there is
        /// nothing to check.
        /// </summary>
        private DateTime _lastElapsedTimer = DateTime.MinValue;
        private SchedulerTimerState _lastElapsedTimerState = SchedulerTimerState.Unknown;
        private Exception _lastElapsedTimerException = null;

        public event EventHandler<TaskExecutedEventArgs> TaskExecuted;

        public Scheduler(
            ISleepResistantTimer timer,
            IPeriodicTimer watchDogTimer,
            ISchedulerExecutor[] executors,
            IRebootStateHelper rebootStateHelper,
            ISchedulerDefaultTasks schedulerDefaultTasks,
            ITaskRunner taskRunner,
            ISystemIdleDetector systemIdleDetector,
            ISchedulerTaskStorage taskStorage,
            ISchedulerConfiguration configuration,
            IClock clock,
            ISchedulerTaskCleanup schedulerTaskCleanup,
            IEventTracker eventTracker)
        {
            _timer = timer;
            _watchDogTimer = watchDogTimer;
            _executors = executors;
            _rebootStateHelper = rebootStateHelper;
            _schedulerDefaultTasks = schedulerDefaultTasks;
            _taskRunner = taskRunner;
            _systemIdleDetector = systemIdleDetector;
            _taskStorage = taskStorage;
            _configuration = configuration;
            _clock = clock;
            _schedulerTaskCleanup = schedulerTaskCleanup;
            _eventTracker = eventTracker;

            // Handlers are attached once here; Dispose detaches the timer and idle handlers.
            _timer.Elapsed += OnTimerElapsed;
            _watchDogTimer.Elapsed += WatchDogTimerElapsed;
            _systemIdleDetector.Idle += OnSystemIdle;
        }

        /// <summary>
        /// Exposes the stored task objects themselves, not clones as GetTask returns.
        /// </summary>
        public IEnumerable<SchedulerTask> Tasks => _taskStorage;

        public bool IsStarted => _isStarted == 1;

        public void Start()
        {
            // Only the caller that moves the flag from 0 to 1 continues, so a second Start only
            // logs a warning.
            if (Interlocked.CompareExchange(ref _isStarted, 1, 0) != 0)
            {
                _logger.Warning("Scheduler is already started");
                return;
            }

            // Obsolete tasks are removed and defaults configured before the reboot scan and before
            // any timer starts, so the first tick sees the prepared task set.
            _schedulerTaskCleanup.RemoveObsoleteTasks();
            _schedulerDefaultTasks.Configure();

            // Queues the reboot tasks on the thread pool and returns without waiting for them.
            HandleOnRebootTasks();

            _timer.Start(_configuration.StartDelay);
            _watchDogTimer.Start(_configuration.WatchDogInterval);

            _logger.Information("Scheduler started");
        }

        public void Stop()
        {
            if (Interlocked.CompareExchange(ref _isStarted, 0, 1) != 1)
            {
                _logger.Warning("Scheduler is not started");
                return;
            }

            // Also clears the recorded tick state, so a stopped scheduler is not reported by the
            // watchdog.
            StopWatchdog();
            _timer.Stop();
            _systemIdleDetector.Stop();
            _taskStorage.Save();

            _logger.Information("Scheduler stopped");
        }

        public void Suspend()
        {
            // Ticks keep arriving while suspended but skip task selection; stopping the watchdog
            // keeps those quiet ticks from being reported.
            StopWatchdog();

            // MaxValue is never reached, so tasks stay blocked until Resume sets a real time.
            _skipTasksUntil = DateTime.MaxValue;
            _logger.Debug("Scheduler is paused");
        }

        public void Resume()
            => Resume(_configuration.ResumeDelay);

        /// <summary>
        /// Example: called at 10:00 UTC with a delay of 5 minutes, ticks find no tasks until 10:05
        /// UTC.
        /// </summary>
        public void Resume(TimeSpan delay)
        {
            _watchDogTimer.Start(_configuration.WatchDogInterval);

            _skipTasksUntil = _clock.UtcNow + delay;
            _logger.Debug("Scheduler will be resumed at {TimeOfDay}", _skipTasksUntil.ToLocalTime().TimeOfDay);
        }

        /// <summary>
        /// Stores a clone, so later changes to the caller's object do not reach storage; null input
        /// and a duplicate TaskId both return false.
        /// </summary>
        public bool AddTask(SchedulerTask task)
        {
            if (task is null)
            {
                _logger.Warning("Cannot add invalid task");
                return false;
            }

            if (_taskStorage.Contains(task.TaskId))
            {
                _logger.Verbose("Cannot add already existing task");
                return false;
            }

            _logger.Verbose("Adding new task {TaskId}", task.TaskId);
            SchedulerTask taskToAdd = task.Clone();
            taskToAdd.LastRun = default;
            // A NextRun of MinValue is computed from now; OnDemand and OnceOnNextReboot still give
            // MinValue, and a Custom interval of zero or less throws out of this method.
            taskToAdd.NextRun = taskToAdd.NextRun == DateTime.MinValue ? GetTaskNextRun(_clock.UtcNow, taskToAdd) : taskToAdd.NextRun;
            // Example: a DayOfMonth of 0 becomes 1 and 40 becomes 31.
            taskToAdd.Schedule.DayOfMonth = taskToAdd.Schedule.DayOfMonth.Clamp(1, 31);

            if (taskToAdd.Schedule.Frequency == TaskFrequency.OnceOnNextReboot)
            {
                _rebootStateHelper.SetRebootRequiredState(taskToAdd);
            }

            // The TryAdd result is not checked; the method reports true once the checks above
            // pass.
            _taskStorage.TryAdd(taskToAdd);
            return true;
        }

        /// <summary>
        /// Replaces the stored task with a clone; a null task or an unknown TaskId returns false.
        /// </summary>
        public bool UpdateTask(SchedulerTask task)
        {
            if (task is null)
            {
                _logger.Warning("Cannot update task which is null");
                return false;
            }

            var existingTask = _taskStorage[task.TaskId].ValueOrDefault();
            if (existingTask is null)
            {
                _logger.Warning("Cannot update non-existing task");
                return false;
            }

            _logger.Verbose("Updating existing task {TaskId}", task.TaskId);
            var taskToUpdate = task.Clone();
            // NextRun is recomputed from now only when the schedule changed and the caller left
            // NextRun at MinValue or equal to the stored one. Example: switching Daily to Weekly
            // while sending the old NextRun back gets a fresh NextRun, but sending a new NextRun
            // keeps it.
            if (!existingTask.Schedule.Equals(taskToUpdate.Schedule) &&
                (taskToUpdate.NextRun == DateTime.MinValue ||
                 existingTask.NextRun.Equals(task.NextRun)))
            {
                _logger.Verbose("Task schedule has changed but NextRun has not, updating NextRun");
                taskToUpdate.NextRun = GetTaskNextRun(_clock.UtcNow, taskToUpdate);
            }

            _taskStorage.TryUpdate(taskToUpdate);
            return true;
        }

        public bool RemoveTask(Guid taskId)
            => _taskStorage.Remove(taskId);

        public bool ContainsTask(Guid taskId)
            => _taskStorage.Contains(taskId);

        /// <summary>
        /// Linear scan over all stored tasks using ordinal string equality on name and arguments.
        /// </summary>
        public bool ContainsTask(string name, string arguments)
            => _taskStorage.Any(task => (task.Name == name) && (task.ExecutorArguments == arguments));

        /// <summary>
        /// Returns a clone, or null when the id is unknown, so callers cannot change stored state
        /// through the result.
        /// </summary>
        public SchedulerTask GetTask(Guid taskId)
        {
            return _taskStorage[taskId].Match(task => task.Clone(), () => null);
        }

        /// <summary>
        /// Runs the stored instance in OnDemand mode; with updateSchedule true its NextRun is also
        /// advanced as in a scheduled run.
        /// </summary>
        public bool RunTaskNow(Guid taskId, bool updateSchedule)
        {
            return _taskStorage[taskId].Match(
                task => SafeExecute(task, ExecuteMode.OnDemand, updateSchedule),
                () =>
                {
                    _logger.Warning("Cannot run not existing task {TaskId}", taskId);
                    return false;
                });
        }

        /// <summary>
        /// Stops only the main timer and the idle detector.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= OnTimerElapsed;
                _timer.Stop();
            }

            if (_systemIdleDetector != null)
            {
                _systemIdleDetector.Idle -= OnSystemIdle;
                _systemIdleDetector.Stop();
            }
        }

        /// <summary>
        /// Exceptions are logged and turned into false; saving in finally stores any NextRun,
        /// LastRun or removal made before a failure.
        /// </summary>
        private bool SafeExecute(SchedulerTask task, ExecuteMode mode, bool updateSchedule)
        {
            try
            {
                return ExecuteTask(task, mode, updateSchedule);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error executing task {Id} ({ExecutorName}) ({UpdateSchedule})",
                    task.Id, task.ExecutorName, updateSchedule);
                return false;
            }
            finally
            {
                _taskStorage.Save();
            }
        }

        /// <summary>
        /// NextRun is advanced before the executor is looked up, so a task that then cannot run
        /// still moves to its next slot. A missing executor or a false CanExecute returns false and
        /// leaves the task in place, while a false IsValidJob deletes it.
        /// </summary>
        private bool ExecuteTask(SchedulerTask task, ExecuteMode mode, bool updateSchedule)
        {
            _logger.Debug("Executing task {Id} ({ExecutorName}) ({UpdateSchedule})",
                task.Id, task.ExecutorName, updateSchedule);

            // One timestamp serves both as the base for the next run and as LastRun.
            var lastRun = _clock.UtcNow;
            var previousScheduledRun = task.NextRun;
            if (updateSchedule)
            {
                UpdateTaskNextRun(task, lastRun);
            }

            var executor = _executors.FirstOrDefault(e => e.ExecutorId.Equals(task.ExecutorId));
            if (executor is null)
            {
                _logger.Warning("Executor {ExecutorName} not found for task {TaskId}", task.ExecutorName, task.TaskId);
                return false;
            }

            if (!executor.IsValidJob(mode, task.ExecutorArguments))
            {
                _logger.Verbose("Task {TaskId} ({ExecutorName}) is not valid any more. Removing it entirely.",
                    task.TaskId, task.ExecutorName);
                RemoveTask(task.TaskId);
                return false;
            }

            if (!executor.CanExecute(mode, task.ExecutorArguments))
            {
                _logger.Verbose("Running task {TaskId} ({ExecutorName}) with executor {ExecutorId} is currently not possible",
                    task.TaskId, task.ExecutorName, task.ExecutorId);
                return false;
            }

            // LastRun changes only when the executor is actually started.
            task.LastRun = lastRun;
            _logger.Information("Running task {TaskId} with executor {ExecutorName} as {Mode}. Next run will be {DateTime} ({UpdateSchedule}) and was scheduled for {DateTime1}",
                task.TaskId, task.ExecutorName, mode, task.NextRun.ToLocalTime(), updateSchedule, previousScheduledRun.ToLocalTime());

            var executeResult = false;
            try
            {
                // executeResult is written by the worker; if Wait times out the method returns
                // whatever value it holds then, and the executor keeps running since Wait does not
                // cancel it.
                var executeTask = _taskRunner.RunOnThreadPoolThread(() => executeResult = executor.Execute(mode, task.ExecutorArguments));
                if (!executeTask.Wait(_configuration.ExecuteTimeout))
                {
                    _logger.Warning("Waiting for task {TaskId} with executor {ExecutorName} cancelled", task.TaskId, task.ExecutorName);
                }

                return executeResult;
            }
            finally
            {
                // Raised in finally once the executor has been handed to the runner, including
                // after a timeout or exception, but not for the early returns above.
                TaskExecuted?.Invoke(this, new TaskExecutedEventArgs
                {
                    TaskId = task.TaskId,
                    Mode = mode,
                    Result = executeResult
                });
            }
        }

        /// <summary>
        /// Tasks with no pending run, OnDemand and OnceOnNextReboot keep their NextRun unchanged.
        /// </summary>
        private void UpdateTaskNextRun(SchedulerTask task, DateTime previousRun)
        {
            if (task.NextRun == DateTime.MinValue ||
                task.Schedule.Frequency == TaskFrequency.OnDemand ||
                task.Schedule.Frequency == TaskFrequency.OnceOnNextReboot)
            {
                _logger.Warning("Skipping task {Id} ({ExecutorName}) next run update because of non-repeated schedule", task.Id, task.ExecutorName);
                return;
            }

            var taskNextRun = GetTaskNextRun(previousRun, task);
            // A next run inside the precision window would make the task due again at once, so it
            // is recomputed from just past that window. Example: Custom every 1 minute, precision
            // 2 minutes, run at 10:00 gives 10:01; 10:01 is at most 10:02, so it is recomputed
            // from 10:02:01 to 10:03:01.
            if (taskNextRun <= previousRun + _configuration.Precision)
            {
                taskNextRun = GetTaskNextRun(previousRun.Add(_configuration.Precision).AddSeconds(1), task);
            }

            // Taking the later value keeps NextRun from ever moving backwards.
            task.NextRun = DateUtils.Max(task.NextRun, taskNextRun);
        }

        /// <summary>
        /// The timer is restarted in finally on every path, including when the scheduler is stopped
        /// and when a step throws. Exceptions are kept for the watchdog instead of being rethrown.
        /// </summary>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            try
            {
                _lastElapsedTimer = _clock.UtcNow;
                _lastElapsedTimerState = SchedulerTimerState.Elapsed;

                if (!IsStarted)
                {
                    _logger.Verbose("Next task request is rejected, since scheduler is stopped");
                    return;
                }
                // Both sides are UTC; until Resume sets a time this compares against MinValue, so
                // ticks proceed.
                if (_clock.UtcNow >= _skipTasksUntil)
                {
                    _lastElapsedTimerState = SchedulerTimerState.ReadyToFindTasks;

                    GetNextTaskToExecute().Match(
                        task =>
                        {
                            _lastElapsedTimerState = SchedulerTimerState.BeforeExecuteTask;
                            SafeExecute(task, ExecuteMode.Scheduled, true);
                            _lastElapsedTimerState = SchedulerTimerState.AfterExecuteTask;
                        },
                        () =>
                        {
                            _lastElapsedTimerState = SchedulerTimerState.NoTaskAvailable;
                        });
                }
                else
                {
                    _logger.Verbose("Next task request is rejected, since scheduler is still in delayed-resuming state");
                }
            }
            catch (Exception ex)
            {
                _lastElapsedTimerException = ex;
                _lastElapsedTimerState = SchedulerTimerState.Failed;
            }
            finally
            {
                _timer.Start(_configuration.Interval);
            }
        }

        /// <summary>
        /// Picks one task in this order: an overdue catch-up AvUpdate task, any other overdue
        /// catch-up task in storage order, then a non-catch-up task inside the precision window.
        /// Idle tasks are never returned here; they only start the idle detector.
        /// </summary>
        private Maybe<SchedulerTask> GetNextTaskToExecute()
        {
            // Local time is used because NextRun is converted with ToLocalTime for every
            // comparison below.
            var now = _clock.Now;

            var overdueTasks = GetOverdueTasks(now);
            var idleTasks = overdueTasks.Where(t => t.Schedule.RunWhenIdle).ToArray();
            if (idleTasks.Any())
            {
                // Start Idle detection, skip tasks should now just run when we become Idle
                _systemIdleDetector.Start();
            }

            var missedTasks = overdueTasks.Where(t => t.Schedule.CatchMissed).Except(idleTasks).ToArray();
            // InternalTasks comes from Definitions and maps an executor kind to its fixed task id.
            var avUpdateTask = missedTasks.FirstOrDefault(t => t.TaskId == InternalTasks[TaskExecutor.AvUpdate]);
            if (avUpdateTask != null)
            {
                _logger.Debug("Past AvUpdate task found to execute when missed ({DateTime})",
                    avUpdateTask.NextRun.ToLocalTime());

                return avUpdateTask;
            }

            // AvUpdate should always have priority over other tasks
            var firstMissedTask = missedTasks.FirstOrDefault();
            if (firstMissedTask != null)
            {
                _logger.Debug("Past task {TaskId} ({ExecutorName}) found to execute when missed ({DateTime})",
                    firstMissedTask.TaskId, firstMissedTask.ExecutorName, firstMissedTask.NextRun.ToLocalTime());

                return firstMissedTask;
            }

            // Tasks without catch-up whose time passed beyond the precision window move on to
            // their next period without running; idle tasks too, which run only inside that window.
            var staleTasks = overdueTasks.Where(t => !t.Schedule.CatchMissed)
                .Where(t => t.NextRun.ToLocalTime() < now.Subtract(_configuration.Precision)).ToArray();
            // Example: precision 5 minutes at 10:00, a non-catch-up task due at 09:50 is moved to
            // its next period without running, while one due at 09:57 stays and can run as the
            // current task.
            if (staleTasks.Any())
            {
                foreach (var staleTask in staleTasks)
                {
                    UpdateTaskNextRun(staleTask, _clock.UtcNow);
                }

                // Saved right away because the advanced times would be lost if no task runs in
                // this tick.
                _taskStorage.Save();
            }

            // Search for task which is on schedule right now
            var currentTask = overdueTasks.Except(missedTasks).Except(idleTasks).Except(staleTasks).FirstOrDefault(t => t.NextRun.ToLocalTime() >= now.Subtract(_configuration.Precision));
            if (currentTask != null)
            {
                _logger.Debug("Past task {TaskId} ({ExecutorName}) found to execute right now ({DateTime})",
                    currentTask.TaskId, currentTask.ExecutorName, currentTask.NextRun.ToLocalTime());

                return currentTask;
            }

            return Maybe.None;
        }

        /// <summary>
        /// Considers only overdue idle tasks: catch-up ones first, then those inside the precision
        /// window. Idle tasks without catch-up that are past the window are never picked here.
        /// </summary>
        private Maybe<SchedulerTask> GetNextTaskToExecuteWhenIdle()
        {
            var now = _clock.Now;

            var idleTasks = GetOverdueTasks(now).Where(t => t.Schedule.RunWhenIdle).ToArray();
            var missedTasks = idleTasks.Where(t => t.Schedule.CatchMissed).ToArray();

            // First look for missed tasks, since the system is on Idle state, it's the best case to run them
            var missedTask = missedTasks.FirstOrDefault();
            if (missedTask != null)
            {
                _logger.Debug("Past task {TaskId} ({ExecutorName}) found to execute when missed ({DateTime}) if the system is Idle",
                    missedTask.TaskId, missedTask.ExecutorName, missedTask.NextRun.ToLocalTime());

                return missedTask;
            }

            // Search for task which is on schedule right now
            var currentTask = idleTasks.Except(missedTasks).FirstOrDefault(t => t.NextRun.ToLocalTime() >= now.Subtract(_configuration.Precision));
            if (currentTask != null)
            {
                _logger.Debug("Past task {TaskId} ({ExecutorName}) found to execute right now ({DateTime}) if the system is Idle",
                    currentTask.TaskId, currentTask.ExecutorName, currentTask.NextRun.ToLocalTime());

                return currentTask;
            }

            return Maybe.None;
        }

        /// <summary>
        /// A NextRun of DateTime.MinValue means no pending run; OnceOnNextReboot and OnDemand tasks never
        /// become overdue and run only through HandleOnRebootTasks or RunTaskNow.
        /// </summary>
        private List<SchedulerTask> GetOverdueTasks(DateTime now) => _taskStorage.Where(task =>
             task.NextRun > DateTime.MinValue &&
             task.NextRun.ToLocalTime() <= now &&
             task.Schedule.Frequency != TaskFrequency.OnDemand &&
             task.Schedule.Frequency != TaskFrequency.OnceOnNextReboot).ToList();

        /// <summary>
        /// Returns the next run after previousRun for the task's frequency. OnDemand and
        /// OnceOnNextReboot get MinValue, which elsewhere means nothing pending.
        /// </summary>
        private static DateTime GetTaskNextRun(DateTime previousRun, SchedulerTask task)
        {
            switch (task.Schedule.Frequency)
            {
                case TaskFrequency.Hourly:
                    return previousRun.WithTime(task.Schedule.Time, TimePart.ExceptHours).AddHours(1);

                case TaskFrequency.Daily:
                    return previousRun.WithTime(task.Schedule.Time, TimePart.All).AddDays(1);

                case TaskFrequency.Weekly:
                    return previousRun.GetNextScheduledDay(task.Schedule.Days)
                        .WithTime(task.Schedule.Time, TimePart.All);

                case TaskFrequency.Monthly:
                    return previousRun.GetNextScheduledMonth(task.Schedule.DayOfMonth)
                        .WithTime(task.Schedule.Time, TimePart.All);

                case TaskFrequency.OnDemand:
                case TaskFrequency.OnceOnNextReboot:
                    return DateTime.MinValue;

                // Example: an interval of 90 minutes after 10:00 gives 11:30.
                case TaskFrequency.Custom:
                    var minutes = task.Schedule.CustomRecurrenceInterval.TotalMinutes;
                    // Zero or negative intervals would give a run that never moves forward, so
                    // they throw instead.
                    if (minutes <= 0)
                    {
                        throw new ArgumentOutOfRangeException(
                            $"Unsupport recurrence interval of task {task.TaskId} ({task.ExecutorName} has either negative value or zero : {minutes}");
                    }

                    return previousRun.AddMinutes(minutes);

                // Any frequency without a case here throws, and the exception reaches the caller
                // of AddTask or UpdateTask or is caught by SafeExecute.
                default:
                    throw new ArgumentOutOfRangeException(
                        $"Unsupported frequency to get NextRun of task {task.TaskId} ({task.ExecutorName})");
            }
        }

        /// <summary>
        /// Each reboot task whose reboot has happened runs once in OnDemand mode without a schedule
        /// update. It is then removed whatever the result was.
        /// </summary>
        private void HandleOnRebootTasks()
            => _taskRunner.StartOnThreadPoolThread(() =>
            {
                _taskStorage.Where(task => task.Schedule.Frequency == TaskFrequency.OnceOnNextReboot &&
                                           _rebootStateHelper.IsRebootPerformedSinceLastStart(task))
                    .ForEach(task =>
                    {
                        SafeExecute(task, ExecuteMode.OnDemand, false);
                        _taskStorage.Remove(task.TaskId);
                    });
            });

        /// <summary>
        /// The detector is stopped first, so each idle event runs at most one task; the next tick
        /// that finds an idle task starts it again.
        /// </summary>
        private void OnSystemIdle(object sender, EventArgs e)
        {
            _systemIdleDetector.Stop();

            if (IsStarted)
            {
                GetNextTaskToExecuteWhenIdle().MatchSome(task => SafeExecute(task, ExecuteMode.Scheduled, true));
            }
        }

        /// <summary>
        /// Resetting the tick time to MinValue makes WatchDogTimerElapsed skip its check until the
        /// next tick.
        /// </summary>
        private void StopWatchdog()
        {
            _watchDogTimer.Stop();
            _lastElapsedTimer = DateTime.MinValue;
            _lastElapsedTimerState = SchedulerTimerState.Unknown;
            _lastElapsedTimerException = null;
        }

        private void WatchDogTimerElapsed(object sender, EventArgs e)
        {
            try
            {
                if (_lastElapsedTimer == DateTime.MinValue)
                {
                    return;
                }

                // Example: with a 10-minute interval and a last tick at 09:00, a check at 09:11
                // reports the stored state and exception message. Stopping the watchdog then
                // limits this to one report until Start or Resume restarts it.
                if (_lastElapsedTimer.Add(_configuration.WatchDogInterval) < _clock.UtcNow)
                {
                    _eventTracker.SchedulerError(_lastElapsedTimerState, _lastElapsedTimerException?.Message);
                    StopWatchdog();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Scheduler watch dog validation failed");
                StopWatchdog();
            }
        }
    }
}
