/*
 * Backs the dialog that edits the smart scan schedule. It loads the stored schedule from the
 * scheduler service client, converts its UTC time to a local hour, and maps frequency, weekdays
 * and day of month onto bindable selections. Confirm reverses this: it builds a TaskSchedule from
 * the selections, converts the hour back to UTC, sends it with Enabled set, and closes the dialog.
 * State is kept in _mode, _selectedHour and _selectedDayOfMonth, and in the IsSelected flags of
 * the AvailableWeekDays items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Scheduler;
using Prism.Commands;
using ISmartScanSchedulerServiceClient = Dalrotia.Spotlight.Common.Interface.Services.ISmartScanSchedulerServiceClient;
using TaskSchedule = Dalrotia.Spotlight.Common.Interface.Scheduler.TaskSchedule;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    [Export]
    public class SmartScanScheduleViewModel : ViewModel
    {
        private readonly ISmartScanSchedulerServiceClient _smartScanSchedulerServiceClient;
        private readonly IModalDialogService _modalDialogService;
        private SchedulingMode _mode;
        /// <summary>
        /// Holds the 1-based day (1..31), while SelectedDayOfMonthIndex exposes it 0-based; the
        /// default 0 reads as index -1 until a monthly schedule is loaded.
        /// </summary>
        private int _selectedDayOfMonth;
        /// <summary>
        /// Only seeds the initial IsSelected of each WeekDay; after construction the weekday
        /// selection lives in the AvailableWeekDays items.
        /// </summary>
        private DayOfWeek[] _selectedDaysOfWeek;
        private int _selectedHour;

        public SmartScanScheduleViewModel(ISmartScanSchedulerServiceClient smartScanSchedulerServiceClient,
            IModalDialogService modalDialogService)
        {
            _smartScanSchedulerServiceClient = smartScanSchedulerServiceClient;
            _modalDialogService = modalDialogService;
            // Both subscriptions are registered as disposables. The first reacts to language
            // changes; the second reloads the stored schedule whenever a dialog of this view model
            // type closes, overwriting unconfirmed selections.
            RegisterDisposable(
                Translation.LanguageChangeFeed.Subscribe(
                    _ =>
                    {
                        // The hour and day index are captured before the translated lists are
                        // re-raised and written back afterwards, so the selection is announced
                        // again against the new lists.
                        var selectedHour = _selectedHour;
                        var selectedDayOfMonth = SelectedDayOfMonthIndex;
                        RaisePropertyChanged(nameof(AvailableHours));
                        RaisePropertyChanged(nameof(AvailableMonthDays));
                        SelectedHourIndex = selectedHour;
                        SelectedDayOfMonthIndex = selectedDayOfMonth;
                        var currentFirstDayOfWeek = Translation.CurrentLanguage.DateTimeFormat.FirstDayOfWeek;
                        // Reorders the existing WeekDay instances, keeping their IsSelected, so
                        // the culture's first day sorts first; with Monday (1) first, Monday keys
                        // (1+6)%7=0 and Sunday keys (0+6)%7=6.
                        AvailableWeekDays = AvailableWeekDays.OrderBy(v => ((int)v.Day + (7 - (int)currentFirstDayOfWeek)) % 7)
                            .ToArray();
                        RaisePropertyChanged(nameof(AvailableWeekDays));
                    }),
                Observable.FromEventPattern<ModalClosedEventArgs>(_modalDialogService, "Closed")
                    .Where(args => args.EventArgs.ViewModelType == typeof(SmartScanScheduleViewModel))
                    .Subscribe(_ => RefreshScheduledSmartScanData())
            );

            // By default the culture's first day of the week is the only selected weekday.
            var firstDayOfWeek = Translation.CurrentLanguage.DateTimeFormat.FirstDayOfWeek;
            _selectedDaysOfWeek = new[] { firstDayOfWeek };
            AvailableWeekDays = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>()
                .OrderBy(v => ((int)v + (7 - (int)firstDayOfWeek)) % 7)
                .Select(v => new WeekDay(Translation, v, _selectedDaysOfWeek.Contains(v), () => { }))
                .ToArray();

            // OnDemand is not offered, and the RecommendedMode entry carries the
            // "AvSchedulerRecommended" label key.
            AvailableSchedulingModes = Enum.GetValues(typeof(SchedulingMode)).Cast<SchedulingMode>()
                .Where(v => v != SchedulingMode.OnDemand)
                .Select(v => new SchedulerMode(Translation, v,
                    v == RecommendedMode ? "AvSchedulerRecommended" : string.Empty)).ToList();

            // This must run after AvailableSchedulingModes and AvailableWeekDays exist, because it
            // looks modes up with First and sets weekday flags.
            RefreshScheduledSmartScanData();
            ConfirmCommand = new DelegateCommand(Confirm);
            CloseCommand = new DelegateCommand(Close);
        }

        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand CloseCommand { get; }

        public List<SchedulerMode> AvailableSchedulingModes { get; }

        public List<KeyValuePair<int, string>> AvailableHours
        {
            // Builds 24 entries keyed 0..23, each labelled with the current culture's short time
            // pattern at minute zero.
            get { return Enumerable.Range(0, 24).Select(hour => new KeyValuePair<int, string>(hour, TranslateTime(hour, 0))).ToList(); }
        }

        public bool ComboScanTimeTypeIsEnabled { get; set; } = true;

        public bool ShowOptionalFrequencyLabel { get; set; } = false;

        public WeekDay[] AvailableWeekDays { get; set; }

        public List<KeyValuePair<int, string>> AvailableMonthDays
        {
            get
            {
                // Keys are 1..31, one above the list position, which is why
                // SelectedDayOfMonthIndex is 0-based.
                return Enumerable.Range(0, 31).Select(m => new KeyValuePair<int, string>(m + 1, TranslateMonthDay(m + 1)))
                    .ToList();
            }
        }

        public SchedulingMode RecommendedMode => SchedulingMode.Monthly;

        public int SelectedDayOfMonthIndex
        {
            // For example, a stored day of 15 yields index 14.
            get { return _selectedDayOfMonth - 1; }
            set
            {
                _selectedDayOfMonth = value + 1;
                // An index of -1 or less is still stored (as 0 or below) but raises no change
                // notification.
                if (_selectedDayOfMonth <= 0)
                    return;
                RaisePropertyChanged(nameof(SelectedDayOfMonthIndex));
            }
        }

        public int SelectedHourIndex
        {
            get => _selectedHour;
            set
            {
                _selectedHour = value;
                RaisePropertyChanged(nameof(SelectedHourIndex));
                RaisePropertyChanged(nameof(ShowWeekDays));
                RaisePropertyChanged(nameof(ShowMonthDays));
                RaisePropertyChanged(nameof(ShowTimeOfDay));
            }
        }

        public int SelectedSchedulingModeIndex
        {
            // Returns -1 when _mode is not in the list, such as OnDemand.
            get => AvailableSchedulingModes.FindIndex(m => m.Mode == _mode);
        }

        public SchedulerMode SelectedSchedulingModeItem
        {
            // Returns null when _mode is not in the list; GetSchedule then sends OnDemand.
            get { return AvailableSchedulingModes.FirstOrDefault(m => m.Mode == _mode); }
            set
            {
                // A null selection is ignored, so the previous mode stays.
                if (value == null)
                    return;
                _mode = value.Mode;
                RaisePropertyChanged(nameof(SelectedSchedulingModeItem));
                RaisePropertyChanged(nameof(ShowMonthDays));
                RaisePropertyChanged(nameof(ShowTimeOfDay));
                RaisePropertyChanged(nameof(ShowWeekDays));
            }
        }

        public bool ShowMonthDays => _mode == SchedulingMode.Monthly;

        /// <summary>
        /// True for every offered mode; false otherwise, including OnDemand.
        /// </summary>
        public bool ShowTimeOfDay => _mode == SchedulingMode.Weekly
                                     || _mode == SchedulingMode.Daily
                                     || _mode == SchedulingMode.Monthly;

        public bool ShowWeekDays => _mode == SchedulingMode.Weekly;

        private string TranslateMonthDay(int day)
        {
            // The ordinal comes from a key built per day, e.g. "NumberPosition3" for day 3.
            return string.Format(Translation.Translate("AvSchedulerMonthDay"),
                Translation.Translate("NumberPosition" + day));
        }

        private string TranslateTime(int hours, int minutes)
        {
            // The date is irrelevant; it only carries the hour and minute for formatting.
            var baseDateTime = new DateTime(1970, 1, 1);
            baseDateTime = baseDateTime.AddHours(hours);
            baseDateTime = baseDateTime.AddMinutes(minutes);

            return baseDateTime.ToString(Translation.CurrentLanguage.DateTimeFormat.ShortTimePattern);
        }

        private static TimeSpan UtcToLocalTimeSpan(TimeSpan ts)
        {
            // Today's UTC date is used so today's offset, including daylight saving, applies. At
            // UTC+2, 22:00 UTC becomes 00:00 local; TimeOfDay drops the day shift.
            var baseDateTime = DateTime.UtcNow;
            baseDateTime = baseDateTime.Date;
            var utcDateTime = baseDateTime.Add(ts);
            var localDateTime = utcDateTime.ToLocalTime();
            return localDateTime.TimeOfDay;
        }

        private static TimeSpan LocalTimeSpanToUtc(TimeSpan ts)
        {
            // Inverse of UtcToLocalTimeSpan, anchored on today's local date: at UTC+2, local 01:00
            // becomes 23:00 of the previous UTC day, returned as 23:00.
            var baseDateTime = DateTime.Now;
            baseDateTime = baseDateTime.Date;
            var localDateTime = baseDateTime.Add(ts);
            var utcDateTime = localDateTime.ToUniversalTime();

            return utcDateTime.TimeOfDay;
        }


        private void RefreshScheduledSmartScanData()
        {
            var response = _smartScanSchedulerServiceClient.GetSchedule();
            // On failure the current selections stay as they are, and the error is only logged.
            if (!response.IsSuccess())
            {
                Logger.Error("Failed getting the smart scan schedule : {Response}", response.Response);
                return;
            }

            var schedule = response.Schedule;
            var localTime = UtcToLocalTimeSpan(schedule.Time);
            // Only the hour is kept; any minutes in the stored time are dropped.
            SelectedHourIndex = localTime.Hours;
            switch (schedule.Frequency)
            {
                case TaskFrequency.Daily:
                    SelectedSchedulingModeItem =
                        AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Daily);
                    break;
                case TaskFrequency.Weekly:
                    SelectedSchedulingModeItem =
                        AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Weekly);
                    SelectWeekDays(schedule.Days);
                    break;
                case TaskFrequency.Monthly:
                    SelectedSchedulingModeItem =
                        AvailableSchedulingModes.First(m => m.Mode == SchedulingMode.Monthly);
                    // The stored DayOfMonth is 1-based; a stored 0 gives index -1 and no
                    // notification.
                    SelectedDayOfMonthIndex = schedule.DayOfMonth - 1;
                    break;
                // OnDemand leaves the current mode and selections untouched.
                case TaskFrequency.OnDemand:
                    break;
                default:
                    Logger.Error("Configured frequency not supported for smart scan : {Frequency}", schedule.Frequency);
                    break;
            }
        }

        private void SelectWeekDays(TaskWeekDays scheduleDays)
        {
            foreach (var availableWeekDay in AvailableWeekDays)
                availableWeekDay.IsSelected = scheduleDays.HasFlag(GetDayFlag(availableWeekDay.Day));
        }

        private TaskWeekDays GetDayFlag(DayOfWeek value)
        {
            switch (value)
            {
                case DayOfWeek.Sunday:
                    return TaskWeekDays.Sunday;
                case DayOfWeek.Monday:
                    return TaskWeekDays.Monday;
                case DayOfWeek.Tuesday:
                    return TaskWeekDays.Tuesday;
                case DayOfWeek.Wednesday:
                    return TaskWeekDays.Wednesday;
                case DayOfWeek.Thursday:
                    return TaskWeekDays.Thursday;
                case DayOfWeek.Friday:
                    return TaskWeekDays.Friday;
                case DayOfWeek.Saturday:
                    return TaskWeekDays.Saturday;
                // Values outside the seven DayOfWeek members fall back to Saturday.
                default:
                    return TaskWeekDays.Saturday;
            }
        }

        private void Confirm()
        {
            // The schedule is always sent as enabled.
            var response = _smartScanSchedulerServiceClient.SetSchedule(new SmartScanSchedulerSetScheduleArgs
            {
                Enabled = true,
                Schedule = GetSchedule(),
            });

            // A failed save is logged only; the dialog still closes.
            if (!response.IsSuccess())
                Logger.Error("Failed to set smart scan schedule. ");

            Close();
        }

        private void Close()
        {
            _modalDialogService.CloseAsync<SmartScanScheduleViewModel>();
        }

        private TaskSchedule GetSchedule()
        {
            var scheduleSettings = new TaskSchedule
            {
                CatchMissed = true,
                DayOfMonth = SelectedDayOfMonthIndex + 1,
                Days = SelectedSchedulingModeItem?.Mode == SchedulingMode.Weekly ? GetWeekDayAsFlag(AvailableWeekDays) : TaskWeekDays.None,
                Frequency = SelectedSchedulingModeItem == null ? TaskFrequency.OnDemand : GetFrequency(SelectedSchedulingModeItem.Mode),
                Time = LocalTimeSpanToUtc(new TimeSpan(SelectedHourIndex, 0, 0)),
            };
            return scheduleSettings;
        }

        private TaskWeekDays GetWeekDayAsFlag(IEnumerable<WeekDay> entryAvailableWeekDays)
        {
            // Combines the flags of the selected items; with none selected the result is None.
            var scheduleDaysFlags = TaskWeekDays.None;
            foreach (var entryAvailableWeekDay in entryAvailableWeekDays)
                if (entryAvailableWeekDay.IsSelected)
                    scheduleDaysFlags |= GetDayFlag(entryAvailableWeekDay.Day);
            return scheduleDaysFlags;
        }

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
                // Any mode other than Daily, Weekly or Monthly maps to OnDemand.
                default:
                    return TaskFrequency.OnDemand;
            }
        }
    }
}
