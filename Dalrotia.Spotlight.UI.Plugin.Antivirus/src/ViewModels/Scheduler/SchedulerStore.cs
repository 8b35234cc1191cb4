/*
 * Keeps the antivirus scheduler's entry view models in step with the scheduler service's
 * antivirus-origin tasks. There is a fixed set of predefined entries, one per scan profile, and an
 * observable list of custom entries. Adding and editing each take two steps: InitAdd or InitEdit
 * hands out a working view model, then CommitAdd or CommitEdit turns it into task arguments and
 * calls the service. Schedule times are converted from local time to UTC on the way out.
 * UpdateJobs reads the tasks back and writes their schedules into the matching entries, converting
 * UTC back to local time. The state between InitEdit and CommitEdit is kept in _editing.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Data;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Scheduler;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
    using Dalrotia.Spotlight.Common.Utils.FileSystem;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Core.Enums;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
    using Dalrotia.Spotlight.UI.ViewModels.Scheduler;
    using DryIocAttributes;
    using Serilog;
    using static System.DayOfWeek;

    /// <summary>
    /// Registers the class with DryIoc both under its own type and as ISchedulerStore.
    /// </summary>
    [ExportEx]
    [ExportEx(typeof(ISchedulerStore))]
    public sealed class SchedulerStore : ISchedulerStore
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerStore>(Component.UI);

        /// <summary>
        /// Guards every read and write of Custom, and is also handed to WPF in the constructor, so
        /// bound views and background writers share the same lock.
        /// </summary>
        private readonly object _customItemsLock = new object();
        /// <summary>
        /// Serializes refreshes so two UpdateJobs runs cannot write into the same entries at once.
        /// </summary>
        private readonly object _updateJobsLock = new object();

        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ITranslator _translator;
        private readonly ITelemetryServiceClient _telemetry;
        private readonly ISchedulerServiceClient _schedulerService;
        private readonly IDriveInfo _driveInfo;
        private readonly IScanQueue _scanQueue;
        /// <summary>
        /// Every AvScanProfile value except Custom and Undefined; these are the profiles that can
        /// become predefined entries.
        /// </summary>
        private readonly AvScanProfile[] _validProfiles;

        /// <summary>
        /// Set by InitEdit and read by CommitEdit, so InitEdit must run before CommitEdit.
        /// </summary>
        private SchedulerEntryViewModel _editing = null;

        /// <summary>
        /// When the protection SDK is installed, predefined entries are limited to these profiles.
        /// </summary>
        private static readonly AvScanProfile[] EndpointProtectionSupportedProfiles =
        {
            AvScanProfile.Full,
            AvScanProfile.Quick
        };

        public SchedulerEntryViewModel[] Predefined { get; }

        public ObservableCollection<SchedulerEntryViewModel> Custom { get; } = new ObservableCollection<SchedulerEntryViewModel>();

        public SchedulerStore(
            IEndpointProtectionInfo endpointProtectionInfo,
            ITranslator translator,
            ISchedulerServiceClient schedulerService,
            IDriveInfo driveInfo,
            ITelemetryServiceClient telemetry,
            IScanQueue scanQueue)
        {
            this._endpointProtectionInfo = endpointProtectionInfo;
            this._translator = translator;
            this._telemetry = telemetry;
            this._schedulerService = schedulerService;
            this._driveInfo = driveInfo;
            this._scanQueue = scanQueue;
            this._validProfiles = EnumValues.GetAll<AvScanProfile>().Except(new[]
            {
                AvScanProfile.Custom,
                AvScanProfile.Undefined
            }).ToArray();

            // Built once here, so the predefined list reflects IsProtectionSdkInstalled as it was
            // at construction.
            this.Predefined = this.GetPredefinedScanProfiles().Select(schedulerProfile =>
                new SchedulerEntryViewModel(
                    schedulerProfile,
                    isPredefined: true,
                    true,
                    this._endpointProtectionInfo,
                    _driveInfo,
                    translator,
                    telemetry,
                    scanQueue)).ToArray();

            // Lets WPF bindings follow changes to Custom made on other threads, provided those
            // writers lock _customItemsLock.
            BindingOperations.EnableCollectionSynchronization(this.Custom, this._customItemsLock);
        }

        /// <summary>
        /// Returns a new, unsaved entry and does not add it to Custom. A custom profile also gets a
        /// name not yet used by any custom entry.
        /// </summary>
        public SchedulerEntryViewModel InitAdd(AvScanProfile profile)
        {
            if (profile == AvScanProfile.Custom)
            {
                var defaultName = this._translator.Translate("SchedulerProfileNameCustom");
                string name = defaultName;

                lock (this._customItemsLock)
                {
                    // The name check ignores case. For example, with a default name "X" and
                    // existing entries "X" and "x (1)", i=1 tries "X (1)", which clashes, and i=2
                    // settles on "X (2)".
                    for (int i = 1; this.Custom.Any(entry => entry.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); i++)
                    {
                        name = defaultName + $" ({i})";
                    }
                }

                return new SchedulerEntryViewModel(
                    profile,
                    isPredefined: false,
                    true,
                    name,
                    this._endpointProtectionInfo,
                    _driveInfo,
                    this._translator,
                    this._telemetry,
                    this._scanQueue);
            }

            return new SchedulerEntryViewModel(
                profile,
                isPredefined: false,
                true,
                this._endpointProtectionInfo,
                _driveInfo,
                this._translator,
                this._telemetry,
                this._scanQueue);
        }

        /// <summary>
        /// Returns the id from the service response, ignoring the success flag. When the add
        /// succeeds, the new task has already been pulled into the store by the refresh inside
        /// CreateNewTask.
        /// </summary>
        public Guid CommitAdd(SchedulerEntryViewModel entry)
        {
            (bool result, Guid taskId) = this.CreateNewTask(entry);

            return taskId;
        }

        /// <summary>
        /// Hands out a copy, so changes made in the editor leave the stored entry untouched until
        /// CommitEdit.
        /// </summary>
        public SchedulerEntryViewModel InitEdit(SchedulerEntryViewModel entry)
        {
            this._editing = entry;

            return new SchedulerEntryViewModel(
                entry,
                this._endpointProtectionInfo,
                this._driveInfo,
                this._translator,
                this._telemetry,
                this._scanQueue);
        }

        public void CommitEdit(SchedulerEntryViewModel modified)
        {
            // An entry with no task id has never been stored, so a task is created from its
            // current state first. For a predefined entry, the refresh inside CreateNewTask
            // matches it by profile and sets the TaskId that the update below needs.
            if (this._editing.TaskId == default)
            {
                (bool result, Guid taskId) = this.CreateNewTask(this._editing);
                if (!result)
                {
                    return;
                }
            }

            // The changes are copied into the stored entry first, so the update request below is
            // built from the edited values.
            this._editing.UpdateFrom(modified);

            // Sends the full task state, including a schedule whose time is converted to UTC by
            // GetSchedule.
            DefaultResponse<bool> response = this._schedulerService.UpdateTask(new SchedulerUpdateTaskArgs
            {
                TaskId = this._editing.TaskId,
                Name = this._editing.Name,
                Executor = TaskExecutor.AvScan,
                ExecutorArguments = this._editing.GetScanExecutorArguments().ToString(),
                Permissions = this._editing.IsCustom ? TaskPermissions.Editable : TaskPermissions.Editable,
                Origin = TaskOrigin.Antivirus,
                Schedule = this.GetSchedule(this._editing)
            });

            // A failed update is only logged; the local entry keeps the edited values either way.
            if (!response.Data)
            {
                this._logger.Error("Cannot update av scheduler task {AvScanProfile} {TaskId}", this._editing.GetProfile(), this._editing.TaskId);
            }

            // The "just scheduled" badge appears only for a real schedule, not for an instant scan
            // or an entry with no mode selected.
            if (this._editing.SelectedSchedulingModeItem != null
                && this._editing.SelectedSchedulingModeItem.Mode != SchedulingMode.InstantScan)
            {
                this._editing.InfoBadgeLocId = "SchedulerJustScheduledBadge";
                this._editing.ShowInfoBadge = true;
            }
        }

        public void UpdateJobs()
        {
            lock (this._updateJobsLock)
            {
                var response = this._schedulerService.GetTasks(new SchedulerGetTasksArgs
                {
                    Origin = TaskOrigin.Antivirus
                });

                // With no task list in the response, all entries are left as they were.
                if (response.Tasks == null)
                {
                    return;
                }

                foreach (Dalrotia.Spotlight.Common.Interface.Scheduler.SchedulerTask task in response.Tasks)
                {
                    // The parsed argument type decides whether the task maps to a predefined entry
                    // (by profile) or to a custom entry (by task id).
                    AvScheduledScanArgumentBase arguments = AvScheduledScanArgumentBase.FromArguments(task.ExecutorArguments);
                    SchedulerEntryViewModel entry = this.GetViewModel(arguments, task);
                    if (entry == null)
                    {
                        continue;
                    }

                    entry.TaskId = task.TaskId;
                    // MinValue is kept unchanged as the marker for a task that has not run;
                    // converting it to local time would shift it.
                    entry.LastRun = task.LastRun == DateTime.MinValue ? DateTime.MinValue : task.LastRun.ToLocalTime();
                    // The service stores UTC times of day. At UTC+2, a stored 22:30 becomes local
                    // 00:30, giving hour index 0 and minute index 30.
                    entry.SelectedHourIndex = UtcToLocalTimeSpan(task.Schedule.Time).Hours;
                    entry.SelectedMinuteIndex = UtcToLocalTimeSpan(task.Schedule.Time).Minutes;
                    entry.ScanAdvancedOptions.ActionOnDetection = arguments.ActionOnDetection;

                    switch (task.Schedule.Frequency)
                    {
                        // An on-demand task keeps whatever scheduling mode the entry already had.
                        case TaskFrequency.OnDemand:
                            continue;
                        case TaskFrequency.Daily:
                            // First throws if the entry does not offer the matching mode.
                            entry.SelectedSchedulingModeItem = entry.AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Daily);
                            continue;
                        case TaskFrequency.Weekly:
                            entry.SelectedSchedulingModeItem = entry.AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Weekly);
                            this.SelectWeekDays(entry, task.Schedule.Days);
                            continue;
                        case TaskFrequency.Monthly:
                            entry.SelectedSchedulingModeItem = entry.AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Monthly);
                            // The service counts days of the month from 1 and the index from 0, so
                            // day 15 becomes index 14.
                            entry.SelectedDayOfMonthIndex = task.Schedule.DayOfMonth - 1;
                            continue;
                        default:
                            entry.SelectedSchedulingModeItem = entry.AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.InstantScan);
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Predefined entries are never removed.
        /// </summary>
        public void Delete(SchedulerEntryViewModel schedulerEntryVm)
        {
            if (schedulerEntryVm.IsPredefined)
            {
                return;
            }

            DefaultResponse<bool> response = this._schedulerService.RemoveTask(new SchedulerTaskIdArgs
            {
                TaskId = schedulerEntryVm.TaskId
            });

            // The entry leaves Custom only when the service confirms the removal; otherwise it
            // stays and the failure is logged.
            if (response.Data)
            {
                lock (this._customItemsLock)
                {
                    this.Custom.Remove(schedulerEntryVm);
                }
            }
            else
            {
                this._logger.Error("Could not remove av scheduler task {Name} {TaskId}", schedulerEntryVm.Name, schedulerEntryVm.TaskId);
            }
        }

        /// <summary>
        /// Returns null when the arguments are of neither type, or when no predefined entry exists
        /// for the profile, for example one filtered out by the SDK restriction.
        /// </summary>
        private SchedulerEntryViewModel GetViewModel(AvScheduledScanArgumentBase arguments, Dalrotia.Spotlight.Common.Interface.Scheduler.SchedulerTask task)
        {
            SchedulerEntryViewModel entryVm = null;
            if (arguments is AvScheduledScanProfileArgument profileArgument)
            {
                // Matching is by profile, so if several tasks share a profile, each one overwrites
                // the same entry and the last task processed wins.
                entryVm = this.Predefined.FirstOrDefault(e => e.IsPredefined && e.GetProfile() == profileArgument.Profile);
                if (entryVm != null)
                {
                    entryVm.IsEditable = (task.Permissions & TaskPermissions.Editable) > 0;
                }
            }
            else if (arguments is AvScheduledScanCustomArgument customArgument)
            {
                lock (this._customItemsLock)
                {
                    // An existing custom entry is found by task id. A task with no entry gets a
                    // fresh one from InitAdd, whose generated name is then replaced by the task's
                    // name.
                    entryVm = this.Custom.FirstOrDefault(e => !e.IsPredefined && e.TaskId == task.TaskId);
                }
                if (entryVm == null)
                {
                    entryVm = this.InitAdd(AvScanProfile.Custom);
                }

                entryVm.Locations = customArgument.Locations;
                entryVm.Name = task.Name;

                lock (this._customItemsLock)
                {
                    // This check keeps repeated refreshes from adding the same entry twice.
                    if (!this.Custom.Contains(entryVm))
                    {
                        this.Custom.Add(entryVm);
                    }
                }
            }

            return entryVm;
        }

        /// <summary>
        /// Sets every available day, so days missing from the flags are cleared rather than left as
        /// they were.
        /// </summary>
        private void SelectWeekDays(SchedulerEntryViewModel entry, TaskWeekDays scheduleDays)
        {
            foreach (WeekDay day in entry.AvailableWeekDays)
            {
                day.IsSelected = scheduleDays.HasFlag(this.GetDayFlag(day.Day));
            }
        }

        private TaskWeekDays GetDayFlag(DayOfWeek value)
        {
            switch (value)
            {
                case Sunday:
                    return TaskWeekDays.Sunday;
                case Monday:
                    return TaskWeekDays.Monday;
                case Tuesday:
                    return TaskWeekDays.Tuesday;
                case Wednesday:
                    return TaskWeekDays.Wednesday;
                case Thursday:
                    return TaskWeekDays.Thursday;
                case Friday:
                    return TaskWeekDays.Friday;
                case Saturday:
                    return TaskWeekDays.Saturday;
                default:
                    return TaskWeekDays.Saturday;
            }
        }

        /// <summary>
        /// On success, the refresh binds the new task to its entry. The returned tuple carries the
        /// success flag and the id the service reported.
        /// </summary>
        private (bool Result, Guid TaskId) CreateNewTask(SchedulerEntryViewModel entry)
        {
            var response = this._schedulerService.AddTask(new SchedulerAddTaskArgs
            {
                Name = entry.Name,
                Executor = TaskExecutor.AvScan,
                ExecutorArguments = entry.GetScanExecutorArguments().ToString(),
                Permissions = entry.IsCustom ? TaskPermissions.Editable : TaskPermissions.Editable,
                Origin = TaskOrigin.Antivirus,
                Schedule = this.GetSchedule(entry)
            });

            if (response.Response == EResponse.Success)
            {
                this.UpdateJobs();
            }
            else
            {
                this._logger.Error("Cannot add av scheduler task {AvScanProfile} {TaskId}", entry.GetProfile(), entry.TaskId);
            }

            return (response.Response == EResponse.Success, response.TaskId);
        }

        /// <summary>
        /// Uses today's date, so today's UTC offset applies. At UTC+2, local 01:00 becomes 23:00,
        /// the time of day on the previous UTC date.
        /// </summary>
        private static TimeSpan LocalTimeSpanToUtc(TimeSpan ts)
        {
            DateTime localDateTime = DateTime.Now.Date.Add(ts);
            DateTime utcDateTime = localDateTime.ToUniversalTime();
            return utcDateTime.TimeOfDay;
        }

        /// <summary>
        /// The inverse conversion, anchored on today's UTC date: at UTC+2, 23:00 UTC becomes local
        /// 01:00.
        /// </summary>
        private static TimeSpan UtcToLocalTimeSpan(TimeSpan ts)
        {
            DateTime utcDateTime = DateTime.UtcNow.Date.Add(ts);
            DateTime localDateTime = utcDateTime.ToLocalTime();
            return localDateTime.TimeOfDay;
        }

        /// <summary>
        /// Always sets CatchMissed. Week days are sent only in weekly mode, and no selected mode
        /// means on demand.
        /// </summary>
        private TaskSchedule GetSchedule(SchedulerEntryViewModel entry)
        {
            return new TaskSchedule
            {
                CatchMissed = true,
                DayOfMonth = entry.SelectedDayOfMonthIndex + 1,
                Days = entry.SelectedSchedulingModeItem?.Mode == SchedulingMode.Weekly ? this.GetWeekDayAsFlag(entry.AvailableWeekDays) : TaskWeekDays.None,
                Frequency = entry.SelectedSchedulingModeItem == null ? TaskFrequency.OnDemand : this.GetFrequency(entry.SelectedSchedulingModeItem.Mode),
                Time = LocalTimeSpanToUtc(new TimeSpan(entry.SelectedHourIndex, entry.SelectedMinuteIndex, 0)),
            };
        }

        /// <summary>
        /// Any mode other than daily, weekly or monthly, including an instant scan, is stored as on
        /// demand.
        /// </summary>
        private TaskFrequency GetFrequency(SchedulingMode mode)
        {
            switch (mode)
            {
                case SchedulingMode.Daily:
                    return TaskFrequency.Daily;
                case SchedulingMode.Weekly:
                    return TaskFrequency.Weekly;
                case SchedulingMode.Monthly:
                    return TaskFrequency.Monthly;
                default:
                    return TaskFrequency.OnDemand;
            }
        }

        /// <summary>
        /// Combines the selected days into one flag value; for example, Monday and Friday selected
        /// give Monday | Friday.
        /// </summary>
        private TaskWeekDays GetWeekDayAsFlag(WeekDay[] entryAvailableWeekDays)
        {
            var result = TaskWeekDays.None;
            foreach (WeekDay day in entryAvailableWeekDays)
            {
                if (day.IsSelected)
                {
                    result |= this.GetDayFlag(day.Day);
                }
            }

            return result;
        }

        /// <summary>
        /// With the SDK installed, only Full and Quick remain, in the order of _validProfiles.
        /// </summary>
        private AvScanProfile[] GetPredefinedScanProfiles()
        {
            if (this._endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return this._validProfiles.Intersect(EndpointProtectionSupportedProfiles).ToArray();
            }

            return this._validProfiles.ToArray();
        }
    }
}
