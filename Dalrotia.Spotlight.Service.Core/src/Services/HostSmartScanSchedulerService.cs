/*
 * Manages one smart scan task in the scheduler, found by a fixed GUID, along with an enabled flag
 * kept apart from the task in the Scheduler section of global settings. StartAsync creates the
 * task if it is absent, taking its first run from the installation date and the last scan start,
 * or else adjusts an existing task's time once. It then disables scheduled scans for pro licenses
 * when no flag has been stored yet, and finally runs the task at once if a one-shot
 * ForceRunScheduledScan setting is present. GetSchedule and SetSchedule let clients read and
 * change the flag and the schedule, and both report Failed when the task is missing.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Utils.Connect;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
	[ExportEx(typeof(ISmartScanSchedulerServiceHost))]
	[ExportEx(typeof(IManagedService))]
	public class HostSmartScanSchedulerService : HostBaseService, ISmartScanSchedulerServiceHost, IAsyncStartable
	{
		protected override Type ClientServiceType => typeof(ISmartScanSchedulerServiceClient);

		private readonly IScheduler _scheduler;
		private readonly ILogger _logger = LoggerFactory.GetLogger<HostSmartScanSchedulerService>(Component.SpotlightService);

		private readonly ISpotlightInstallationDate _spotlightInstallationDate;
		private readonly IGlobalSettings _globalSettings;
		private readonly ISettingsFactory _settingsFactory;
		private readonly IClock _clock;
		private readonly ITaskRunner _taskRunner;
		private readonly IThread _thread;
		private readonly ILicenseServiceBase _licenseService;

		/// <summary>
		/// Fixed identifier under which the smart scan task is added, looked up, updated and
		/// force-run; every scheduler call in this class goes through it.
		/// </summary>
		private static readonly Guid TaskId = new Guid("A2A7C80C-D3FF-47AF-8F66-B42A52AC8B74");

		public HostSmartScanSchedulerService(
			IHostCommunicationService communicationService,
			IScheduler scheduler,
			ISpotlightInstallationDate spotlightInstallationDate,
			IGlobalSettings globalSettings,
			ISettingsFactory settingsFactory,
			IClock clock,
			ITaskRunner taskRunner,
			Common.Utils.Features.IReadOnlyProductFeatureSet productFeatureSet,
			IThread thread,
			ILicenseServiceBase licenseService)
				: base(communicationService)
		{
			_scheduler = scheduler;
			_spotlightInstallationDate = spotlightInstallationDate;
			_globalSettings = globalSettings;
			_settingsFactory = settingsFactory;
			_clock = clock;
			_taskRunner = taskRunner;
			_thread = thread;
			_licenseService = licenseService;
		}

		/// <summary>
		/// Combines the scheduler's stored task with the enabled flag from global settings; because
		/// the flag lives outside the task, a disabled scan still reports its schedule and next
		/// run.
		/// </summary>
		public SmartScanSchedulerGetScheduleResponse GetSchedule()
		{
			var task = _scheduler.GetTask(TaskId);
			if (task == null)
			{
				_logger.Warning("Cannot get schedule, task does not exit");

				return new SmartScanSchedulerGetScheduleResponse
				{
					Response = EResponse.Failed
				};
			}

			return new SmartScanSchedulerGetScheduleResponse
			{
				Enabled = GetEnabled() ?? true, // this will default to enabled as otherwise when upgrading this would be false
				Schedule = task.Schedule,
				NextRun = task.NextRun,
				Response = EResponse.Successful
			};
		}

		/// <summary>
		/// The enabled flag is written before the schedule is checked, so it changes even when
		/// Schedule is null or UpdateTask fails. A null Schedule leaves the task untouched and
		/// reports success; otherwise the response mirrors UpdateTask's result.
		/// </summary>
		public DefaultResponse SetSchedule(SmartScanSchedulerSetScheduleArgs args)
		{
			var task = _scheduler.GetTask(TaskId);
			if (task == null)
			{
				_logger.Warning("Cannot set schedule, task does not exit");

				return new DefaultResponse
				{
					Response = EResponse.Failed
				};
			}

			_logger.Information("Updating task: Enabled={Enabled}, Schedule={Schedule}", args.Enabled, args.Schedule);

			SetEnabled(args.Enabled);

			if (args.Schedule != null)
			{
				task.Schedule = args.Schedule;
				bool result = _scheduler.UpdateTask(task);

				return new DefaultResponse
				{
					Response = result ? EResponse.Successful : EResponse.Failed
				};
			}

			return new DefaultResponse
			{
				Response = EResponse.Successful
			};
		}

		/// <summary>
		/// The steps run in a fixed order because ForceRunTask needs the task that CreateTask
		/// ensures exists. ForceRunTask can sleep 30 seconds, so the returned task may take that
		/// long to complete; the token is only handed to the task runner.
		/// </summary>
		public Task StartAsync(System.Threading.CancellationToken cancellationToken)
		{
			return _taskRunner.RunOnThreadPoolThread(() =>
			{
				CreateTask();
				DisableByDefaultForPaidUser();
				ForceRunTask();
			}, cancellationToken);
		}

		/**
		<summary>Next smart scan should run later of the two dates.</summary>
		*/
		private DateTime GetTaskFirstRunUtc()
		{
			// Example: installed 10 days ago and last scanned 40 days ago gives now+20 and now−10;
			// now+20 is not below now+3, so the later date, now+20, wins. With no installation
			// date and no recorded scan, both values are MinValue plus 30 days and the result is
			// now plus three days.
			var fromSpotlightInstallation =
				GetSpotlightInstallationDateUtc().AddDays(30.0);
			var fromLastScan =
				GetLastSmartScanRunDateUtc().AddDays(30.0);
			var now = _clock.UtcNow;
			var inThreeDays = now.AddDays(3.0);
			// When both candidates fall before three days from now, the first run is pushed to
			// that floor instead of landing in the past or immediately.
			if (fromSpotlightInstallation < inThreeDays && fromLastScan < inThreeDays)
			{
				return inThreeDays;
			}

			if (fromSpotlightInstallation > fromLastScan)
			{
				return fromSpotlightInstallation;
			}

			return fromLastScan;
		}

		private DateTime GetSpotlightInstallationDateUtc()
		{
			// A missing installation date becomes MinValue, which loses every comparison in
			// GetTaskFirstRunUtc.
			return _spotlightInstallationDate.Value.TryGetValue(out var installationDate)
				? installationDate.ToUniversalTime() : DateTime.MinValue;
		}

		private DateTime GetLastSmartScanRunDateUtc()
		{
			// With no active user, or no stored LastScanStartUtc, the result is MinValue; a stored
			// value is returned without any time-zone conversion.
			var maybeUserSettings = _settingsFactory.GetCurrentActiveUser();

			DateTime? lastScanStart = maybeUserSettings.Match(settings =>
				settings.Read<DateTime?>(SettingsSections.SMARTSCAN, nameof(IScannerSettings.LastScanStartUtc)),
				() => null);

			return lastScanStart != null
				? lastScanStart.GetValueOrDefault() : DateTime.MinValue;
		}

		private void CreateTask()
		{
			// An existing task is kept apart from a one-time time adjustment, guarded by the
			// ScheduleTimeDetailsUpdated flag.
			if (_scheduler.ContainsTask(TaskId))
			{
				if (!ScheduleTimeDetailsUpdated())
				{
					_logger.Debug("Updating task schedule time details based on installation date.");
					UpdateScheduleTimeDetails();
				}
				return;
			}

			// A new task takes its time of day and day of month from the computed first run; for
			// example, a first run on the 17th at 14:05:09 UTC gives a monthly schedule on day 17
			// at 14:05:09.
			var firstRunUtc = GetTaskFirstRunUtc();

			_logger.Information("Creating task with first run at {FirstRun}", firstRunUtc);

			// ScheduleTimeDetailsUpdated is not written on this path, so on a later start the
			// existing-task branch replaces this task's minutes and seconds with those of the
			// installation date.
			_scheduler.AddTask(new SchedulerTask(
				TaskId,
				TaskOrigin.Spotlight,
				new TaskSchedule
				{
					Frequency = TaskFrequency.Monthly,
					Time = new TimeSpan(firstRunUtc.Hour, firstRunUtc.Minute, firstRunUtc.Second),
					DayOfMonth = firstRunUtc.Day, // make sure it runs once a month on this day
					CatchMissed = true,
					RunWhenIdle = false
				},
				Definitions.Executors[TaskExecutor.ScheduledSmartScan],
				null,
				TaskPermissions.None,
				firstRunUtc));
		}

		/// <summary>
		/// Returns null when the flag was never written; GetSchedule treats null as enabled, and
		/// DisableByDefaultForPaidUser treats it as unset.
		/// </summary>
		private bool? GetEnabled()
		{
			return _globalSettings.Read<bool?>(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.SchedulerEnabled), null);
		}

		/// <summary>
		/// A missing value counts as not yet updated, which makes CreateTask call
		/// UpdateScheduleTimeDetails.
		/// </summary>
		private bool ScheduleTimeDetailsUpdated()
		{
			var scheduleTimeDetailsUpdated = _globalSettings.Read<bool?>(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.ScheduleTimeDetailsUpdated), null);

			return scheduleTimeDetailsUpdated ?? false;
		}


		private void SetEnabled(bool value)
		{
			_globalSettings.Write(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.SchedulerEnabled), value);
		}

		private void SetScheduleTimeDetailsUpdated()
		{
			_globalSettings.Write(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.ScheduleTimeDetailsUpdated), true);
		}

		private void UpdateScheduleTimeDetails()
		{
			var task = _scheduler.GetTask(TaskId);

			if (task == null)
			{
				_logger.Warning("Cannot update task schedule time details, task does not exit");
				return;
			}

			var installDateLocal = GetSpotlightInstallationDateUtc();

			// Keeps the hour and takes the minute and second from the installation date; with no
			// installation date, MinValue yields 0 and 0, so 14:05:09 becomes 14:00:00.
			var newValue = new TimeSpan(task.Schedule.Time.Hours, installDateLocal.Minute, installDateLocal.Second);

			task.Schedule.Time = newValue;

			_scheduler.UpdateTask(task);

			// The flag is written whatever UpdateTask returned, so the adjustment is not attempted
			// again on the next start.
			SetScheduleTimeDetailsUpdated();
		}

		private void ForceRunTask()
		{
			// A missing setting counts as false.
			bool forceRunScheduledScan = _globalSettings.Read<bool?>(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.ForceRunScheduledScan), null) ?? false;

			if (forceRunScheduledScan == false)
			{
				return;
			}

			// The setting is removed before the sleep and the run, so one start consumes the
			// request even if the later steps fail.
			_globalSettings.Delete(SettingsSections.Scheduler, nameof(IGlobalSchedulerSettings.ForceRunScheduledScan));

			_logger.Information("Force running task in a few seconds...");
			_thread.Sleep(TimeSpan.FromSeconds(30));

			_scheduler.RunTaskNow(TaskId, false);
		}

		private void DisableByDefaultForPaidUser()
		{
			var license = _licenseService.GetMainLicense()?.License;
			var value = GetEnabled();

			// Acts only when no enabled flag exists, so a value set through SetSchedule or an
			// earlier start is kept. Writing false here also stops GetSchedule from defaulting to
			// true.
			if (!value.HasValue && license.IsPro())
			{
				_logger.Information("Disabling scheduled smart scan by default for paid users");
				SetEnabled(false);
			}
		}
	}
}
