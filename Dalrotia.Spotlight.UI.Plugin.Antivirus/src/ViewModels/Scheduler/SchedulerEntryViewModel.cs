/*
 * View model for one scheduled antivirus scan entry in the scheduler UI. It holds the entry's
 * profile, name, folders, scheduling mode and chosen days and time, and turns them into translated
 * display texts. It reports name errors through INotifyDataErrorInfo and tracks whether the
 * entry's task is running or queued by reading the scan queue. It also builds the arguments the
 * scan executor gets. The constructors all end in the third one, which creates the week-day items,
 * mode list and advanced options that UpdateFrom and the language-change handler later work on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.FileSystem;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.UI.Common.ValidationRules;
using Dalrotia.Spotlight.UI.ViewModels.Scheduler;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    public class SchedulerEntryViewModel : UI.Common.ViewModels.ViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Only Custom and Quick have a recommended mode. IsRecommended is checked before this
        /// table is indexed, so other profiles never reach a missing key.
        /// </summary>
        private readonly Dictionary<AvScanProfile, (SchedulingMode Mode, string DetailsStringId)> _recommendation = new Dictionary<AvScanProfile, (SchedulingMode Mode, string DetailsStringId)>
        {
            { AvScanProfile.Custom, (SchedulingMode.Monthly, "AvSchedulerRecommended") },
            { AvScanProfile.Quick, (SchedulingMode.Weekly, "AvSchedulerRecommended") },
        };
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IDriveInfo _driveInfo;
        private readonly IScanQueue _scanQueue;
        private readonly ITranslator _translator;
        private readonly ErrorsContainer<string> _errorsContainer;
        private readonly TextValidationRule _nameValidationRule;
        private string[] _locations;
        private SchedulingMode _mode;
        /// <summary>
        /// MinValue marks an entry that has never run; CheckScan then shows the not-yet-run text
        /// instead of a date.
        /// </summary>
        private DateTime _lastRun = DateTime.MinValue;
        private string _name;
        private bool _showInfoBadge;
        private string _infoBadgeLocId = "SchedulerJustScheduledBadge";
        private AvScanProfile _profile;
        private DayOfWeek[] _selectedDaysOfWeek;
        /// <summary>
        /// Stored 1-based (1 to 31); SelectedDayOfMonthIndex exposes it 0-based to match positions
        /// in AvailableMonthDays.
        /// </summary>
        private int _selectedDayOfMonth = 1;
        /// <summary>
        /// Hour 0 to 23, used directly as the selected index because AvailableHours keys equal
        /// their positions.
        /// </summary>
        private int _selectedHour = 12;
        private int _selectedMinute;
        private bool _isActive;
        private string _lastRunText;

        /// <summary>
        /// Copy constructor: the chained constructor builds the week days, modes and advanced
        /// options from the original's profile and flags, then UpdateFrom copies the editable state
        /// into them.
        /// </summary>
        internal SchedulerEntryViewModel(
            SchedulerEntryViewModel original,
            IEndpointProtectionInfo endpointProtectionInfo,
            IDriveInfo driveInfo,
            ITranslator translator,
            ITelemetryServiceClient telemetry,
            IScanQueue scanQueue)
            : this(original.GetProfile(), original.IsPredefined, original.IsEditable, endpointProtectionInfo,
                driveInfo, translator, telemetry, scanQueue)
        {
            // Must run after the chained constructor, because UpdateFrom writes into
            // AvailableWeekDays and ScanAdvancedOptions, which that constructor creates.
            UpdateFrom(original);
            IsPredefined = original.IsPredefined;
        }

        internal SchedulerEntryViewModel(
            AvScanProfile profile,
            bool isPredefined,
            bool isEditable,
            string name,
            IEndpointProtectionInfo endpointProtectionInfo,
            IDriveInfo driveInfo,
            ITranslator translator,
            ITelemetryServiceClient telemetry,
            IScanQueue scanQueue)
            : this(profile, isPredefined, isEditable, endpointProtectionInfo, driveInfo, translator, telemetry, scanQueue)
        {
            // Set on the field, not through Name, so the name is not validated here and no error
            // is recorded.
            _name = name;
        }

        internal SchedulerEntryViewModel(
            AvScanProfile profile,
            bool isPredefined,
            bool isEditable,
            IEndpointProtectionInfo endpointProtectionInfo,
            IDriveInfo driveInfo,
            ITranslator translator,
            ITelemetryServiceClient telemetry,
            IScanQueue scanQueue)
        : base(telemetry, translator)
        {           
            {
                _endpointProtectionInfo = endpointProtectionInfo;
                _driveInfo = driveInfo;
                _translator = translator;
                // The container reports error changes through RaiseErrorsChanged, which forwards
                // them as the ErrorsChanged event.
                _errorsContainer = new ErrorsContainer<string>(RaiseErrorsChanged);
                // Names must be 1 to 29 characters long. Error texts are looked up with the
                // AvScheduler prefix.
                _nameValidationRule = new TextValidationRule()
                {
                    MaxLength = 29,
                    MinLength = 1,
                    LocIdPrefix = "AvScheduler",
                };
                _scanQueue = scanQueue;
                _profile = profile;
                IsPredefined = isPredefined;
                IsEditable = isEditable;
                // Casting -1 means no mode is chosen yet: IsScheduled needs a mode of 0 or more,
                // SelectedSchedulingModeItem returns null and SelectedSchedulingModeIndex returns
                // -1.
                _mode = (SchedulingMode)(-1);

                // Both subscriptions are registered for disposal. Any change in the scan queue
                // re-evaluates this entry's running or queued state.
                RegisterDisposable(
                    _scanQueue.Changed.Subscribe(CheckScan),
                    translator.LanguageChangeFeed.Subscribe(_ =>
                    {
                        // Hour and day are captured before the lists are re-raised and written
                        // back afterwards. Writing them back raises their change notifications
                        // again against the newly translated lists.
                        var hour = _selectedHour;
                        var dayofMonth = SelectedDayOfMonthIndex;
                        RaisePropertyChanged("AvailableProfiles");
                        RaisePropertyChanged("AvailableHours");
                        RaisePropertyChanged("AvailableMonthDays");
                        RaisePropertyChanged("Name");
                        RaisePropertyChanged("FoldersText");
                        RaisePropertyChanged("FrequencyText");
                        RaisePropertyChanged("InfoBadgeText");
                        SelectedHourIndex = hour;
                        SelectedDayOfMonthIndex = dayofMonth;
                        var firstDayOfWeek = translator.CurrentLanguage.DateTimeFormat.FirstDayOfWeek;
                        // Re-sorts the days so the new culture's first day comes first. Example:
                        // first day Monday (1): Monday gives (1+6)%7=0 and Sunday gives (0+6)%7=6,
                        // so Sunday ends up last.
                        AvailableWeekDays = AvailableWeekDays.OrderBy(v => ((int)v.Day + (7 - (int)firstDayOfWeek)) % 7).ToArray();
                        RaisePropertyChanged("AvailableWeekDays");
                        RaisePropertyChanged("LastRunText");
                        CheckScan(Unit.Default);
                    }));

                // At first only the culture's first day of week is selected. Toggling any WeekDay
                // afterwards raises FrequencyText through the callback.
                var firstDay = translator.CurrentLanguage.DateTimeFormat.FirstDayOfWeek;
                _selectedDaysOfWeek = new[] { firstDay };
                AvailableWeekDays = Enum.GetValues(typeof(DayOfWeek))
                                        .Cast<DayOfWeek>()
                                        .OrderBy(v => ((int) v + (7 - (int) firstDay)) % 7)
                                        .Select(v => new WeekDay(translator, v, _selectedDaysOfWeek.Contains(v), () =>
                                        {
                                            RaisePropertyChanged("FrequencyText");
                                        })).ToArray();

                ScanAdvancedOptions = new ScanAdvancedOptions(_endpointProtectionInfo, telemetry, translator);

                // One mode item per enum value, in enum order. Only the recommended mode of a
                // recommended profile gets the details text; every other item gets an empty
                // string.
                AvailableSchedulingModes = Enum.GetValues(typeof(SchedulingMode))
                    .Cast<SchedulingMode>()
                    .Select(v => new SchedulerMode(translator, v,
                        IsRecommended && v == _recommendation[_profile].Mode
                            ? _recommendation[_profile].DetailsStringId
                            : string.Empty)).
                    ToList();

                // Quick and Processes profiles hide the advanced-options button and disable the
                // scan time type combo; every other profile enables it.
                if (_profile == AvScanProfile.Quick || _profile == AvScanProfile.Processes)
                {
                    ScanAdvancedOptions.IsAdvancedOptionsButtonVisible = false;
                    ComboScanTimeTypeIsEnabled = false;
                    ShowOptionalFrequencyLabel = false;
                }
                else
                {
                    ComboScanTimeTypeIsEnabled = true;
                    ShowOptionalFrequencyLabel = true;
                }

                ScanAdvancedOptions.ActionOnDetectionChanged += (s, e) => RaisePropertyChanged("ActionOnDetection");
            }
            // TaskId is still Guid.Empty here, so no queued session matches. This call sets the
            // entry inactive and fills in the last-run text.
            CheckScan(Unit.Default);
        }

        /// <summary>
        /// Built again on every read, so raising the property after a language change yields times
        /// in the new format.
        /// </summary>
        public List<KeyValuePair<int, string>> AvailableHours => Enumerable.Range(0, 24)
            .Select(hour => new KeyValuePair<int, string>(hour, TranslateTime(hour, 0))).ToList();

        /// <summary>
        /// Keys 1 to 31 sit at positions 0 to 30, so SelectedDayOfMonthIndex is also the list
        /// position.
        /// </summary>
        public List<KeyValuePair<int, string>> AvailableMonthDays => Enumerable.Range(0, 31)
            .Select(m => new KeyValuePair<int, string>(m + 1, TranslateMonthDay(m + 1))).ToList();

        public List<KeyValuePair<AvScanProfile, string>> AvailableProfiles => Enumerable.Cast<AvScanProfile>(Enum.GetValues(typeof(AvScanProfile)))
            .Select(v => new KeyValuePair<AvScanProfile, string>(v, TranslateProfile(v))).ToList();

        public ScanAdvancedOptions ScanAdvancedOptions { get; }

        public List<SchedulerMode> AvailableSchedulingModes { get; }

        public WeekDay[] AvailableWeekDays { get; set; }

        public bool ComboScanTimeTypeIsEnabled { get; set; }

        public bool ShowOptionalFrequencyLabel { get; set; }

        public string FoldersText
        {
            get
            {
                if (!HasFolders)
                    return _translator.Translate("AvSchedulerSelectFolders");
                // The format receives the number of selected locations.
                return string.Format(_translator.Translate("AvSchedulerSelectedFolders"), _locations.Length);
            }
        }

        public string FrequencyText
        {
            get
            {
                var text = GetFrequencyText();
                // A predefined entry that cannot be edited has its frequency wrapped in the
                // read-only note.
                if (IsPredefined && !IsEditable)
                {
                    text = string.Format(_translator.Translate("AvSchedulerReadOnlyJobNote"), text);
                }
                return text;
            }
        }

        /// <summary>
        /// Weekly lists the selected days' long names, starting from the culture's first day and
        /// joined by commas, then the time. Monthly uses the ordinal day plus the time. Any other
        /// scheduled mode, including Daily, uses the daily format.
        /// </summary>
        private string GetFrequencyText()
        {
            if (!IsScheduled)
            {
                return _translator.Translate("AvSchedulerNotScheduled");
            }

            var dateTimeFormat = _translator.CurrentLanguage.DateTimeFormat;
            if (_mode == SchedulingMode.Weekly)
            {
                var fdw = (int)dateTimeFormat.FirstDayOfWeek;
                var days = AvailableWeekDays
                    .Where(d => d.IsSelected)
                    .OrderBy(d => ((int)d.Day + (7 - fdw)) % 7)
                    .ToList();
                var daysString = string.Join(", ", days.Select(day => day.LongDay));
                return string.Format(_translator.Translate("AvSchedulerListWeekly"), daysString, TranslateTime(_selectedHour, SelectedMinuteIndex));
            }
            if (_mode == SchedulingMode.Monthly)
            {
                // The index is negative only when the stored day is 0 or less, which the setter
                // allows for inputs below 0.
                if (SelectedDayOfMonthIndex < 0)
                    return string.Empty;

                // Example: index 4 has key 5, so the ordinal text is looked up as NumberPosition5.
                var day = _translator.Translate("NumberPosition" + AvailableMonthDays[SelectedDayOfMonthIndex].Key);
                return string.Format(_translator.Translate("AvSchedulerListMonthly"), day, TranslateTime(_selectedHour, SelectedMinuteIndex));
            }
            return string.Format(_translator.Translate("AvSchedulerListDaily"), TranslateTime(_selectedHour, SelectedMinuteIndex));
        }

        /// <summary>
        /// False both when no locations were set (null) and when the array is empty.
        /// </summary>
        public bool HasFolders => _locations?.Any() == true;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errorsContainer.HasErrors;

        public IEnumerable GetErrors(string propertyName)
        {
            return _errorsContainer.GetErrors(propertyName);
        }

        public bool IsConfigured
        {
            get
            {
                // A weekly schedule needs at least one selected day.
                if(ShowWeekDays && !AvailableWeekDays.Any(d => d.IsSelected))
                    return false;
                if(string.IsNullOrWhiteSpace(Name) || HasErrors)
                    return false;
                // Only the Custom profile needs at least one location; every other profile passes
                // once the day and name checks succeed.
                return _profile != AvScanProfile.Custom || Locations.Length > 0;
            }
        }

        public bool IsCustom => !IsPredefined;

        public bool IsPredefined { get; }

        public bool IsEditable { get; set; }

        public bool IsRecommended => _recommendation.ContainsKey(_profile);

        /// <summary>
        /// Requires a complete configuration and a real mode, so OnDemand and the unset -1 both
        /// count as not scheduled.
        /// </summary>
        public bool IsScheduled => IsConfigured && _mode != SchedulingMode.OnDemand && (int)_mode >= 0;

        public bool IsAccessible
        {
            get
            {
                // Returns false only when the protection SDK is installed, the profile is
                // RemovableDrives and no removable drive is present.
                if (_endpointProtectionInfo.IsProtectionSdkInstalled)
                {
                    if (_profile == AvScanProfile.RemovableDrives)
                        if (!_driveInfo.GetRemovableDrives().Any())
                            return false;
                }
                return true;
            }
        }

        public DateTime LastRun
        {
            get { return _lastRun; }
            set
            {
                _lastRun = value;
                RaisePropertyChanged("LastRun");
                // Refreshes LastRunText so the new date is shown unless a scan is running or
                // queued.
                CheckScan(Unit.Default);
            }
        }

        public string LastRunText
        {
            get { return _lastRunText; }
            set { SetProperty(ref _lastRunText, value); }
        }

        public string[] Locations
        {
            // Never returns null, so callers such as IsConfigured can read Length directly.
            get { return _locations ?? new string[0]; }
            set
            {
                _locations = value;
                RaisePropertyChanged("Locations");
                RaisePropertyChanged("FoldersText");
                RaisePropertyChanged("HasFolders");
            }
        }

        public string Name
        {
            get
            {
                // Custom entries show their own name when it is not blank. Predefined entries
                // always show the translated profile name.
                if (!string.IsNullOrWhiteSpace(_name) && !IsPredefined)
                    return _name;
                return TranslateProfile(_profile);
            }
            set
            {
                _name = value;
                // Validation runs before the notification so the binding sees the updated errors.
                CheckName();
                RaisePropertyChanged("Name");
                CheckScan(Unit.Default);
            }
        }

        public int SelectedDayOfMonthIndex
        {
            get { return _selectedDayOfMonth - 1; }
            set
            {
                // Example: value -1 stores day 0 and raises nothing. GetFrequencyText then returns
                // an empty string for the monthly case.
                _selectedDayOfMonth = value + 1;
                if (_selectedDayOfMonth > 0)
                {
                    RaisePropertyChanged("SelectedDayOfMonthIndex");
                    RaisePropertyChanged("FrequencyText");
                }                
            }
        }

        public int SelectedHourIndex
        {
            get { return _selectedHour; }
            set
            {
                _selectedHour = value;
                RaisePropertyChanged("SelectedHourIndex");
                RaisePropertyChanged("FrequencyText");
                // The hour setter also raises the visibility flags, although they depend only on
                // the mode.
                RaisePropertyChanged("ShowWeekDays");
                RaisePropertyChanged("ShowMonthDays");
                RaisePropertyChanged("ShowTimeOfDay");
            }
        }

        public int SelectedMinuteIndex
        {
            get { return _selectedMinute; }
            set
            {
                _selectedMinute = value;
                RaisePropertyChanged("SelectedMinuteIndex");
                RaisePropertyChanged("FrequencyText");
            }
        }

        /// <summary>
        /// Returns -1 while the mode is unset or not in the list.
        /// </summary>
        public int SelectedSchedulingModeIndex => AvailableSchedulingModes.FindIndex(m => m.Mode == _mode);

        public SchedulerMode SelectedSchedulingModeItem
        {
            get { return AvailableSchedulingModes.FirstOrDefault(m => m.Mode == _mode); }
            set
            {
                // A null selection is ignored, so clearing the selector keeps the current mode.
                if(value == null)
                    return;
                _mode = value.Mode;
                RaisePropertyChanged("SelectedSchedulingModeItem");
                RaisePropertyChanged("IsScheduled");
                RaisePropertyChanged("ShowMonthDays");
                RaisePropertyChanged("ShowTimeOfDay");
                RaisePropertyChanged("ShowWeekDays");
                RaisePropertyChanged("FrequencyText");
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                SetProperty(ref _isActive, value);
            }
        }

        public bool ShowFolders => _profile == AvScanProfile.Custom;

        public bool ShowMonthDays => _mode == SchedulingMode.Monthly;

        public bool ShowTimeOfDay => _mode == SchedulingMode.Weekly || _mode == SchedulingMode.Daily || _mode == SchedulingMode.Monthly;

        public bool ShowWeekDays => _mode == SchedulingMode.Weekly;

        public Guid TaskId { get; set; }

        public string AutomationId => _profile.ToString();

        public bool ShowInfoBadge
        {
            get { return _showInfoBadge; }
            set
            {
                _showInfoBadge = value;
                RaisePropertyChanged("ShowInfoBadge");
            }
        }

        public string InfoBadgeText => _translator.Translate(InfoBadgeLocId);

        public string InfoBadgeLocId
        {
            get { return _infoBadgeLocId; }
            set
            {
                _infoBadgeLocId = value;
                RaisePropertyChanged("InfoBadgeText");
            }
        }

        /// <summary>
        /// Copies state directly into the fields without per-setter notifications, then raises one
        /// notification with a null name for all properties. Locations are cloned so the two
        /// entries do not share one array. TaskId, IsEditable and the badge state are not copied,
        /// and the copied name is not validated.
        /// </summary>
        public void UpdateFrom(SchedulerEntryViewModel other)
        {
            _name = other._name;
            _locations = (string[]) other._locations?.Clone();
            _profile = other._profile;
            _mode = other._mode;
            _selectedDayOfMonth = other._selectedDayOfMonth;
            // Week days are read from the other entry's WeekDay items, not from its field, so
            // selections toggled in the UI are included.
            _selectedDaysOfWeek = other.AvailableWeekDays.Where(d => d.IsSelected).Select(d => d.Day).ToArray();
            _selectedHour = other._selectedHour;
            SelectedMinuteIndex = other.SelectedMinuteIndex;
            _lastRun = other._lastRun;
            IsActive = other.IsActive;
            AvailableWeekDays.ForEach(d => d.IsSelected = _selectedDaysOfWeek.Contains(d.Day));
            ScanAdvancedOptions.ActionOnDetection = other.ScanAdvancedOptions.ActionOnDetection;
            RaisePropertyChanged(null);
        }

        public AvScheduledScanArgumentBase GetScanExecutorArguments()
        {
            // Custom entries send their locations and name. Predefined entries send only the
            // profile and name.
            var args = IsCustom
                ? (AvScheduledScanArgumentBase)new AvScheduledScanCustomArgument(Locations, Name)
                : new AvScheduledScanProfileArgument(GetProfile(), Name);
            args.ActionOnDetection = ScanAdvancedOptions.ActionOnDetection;

            return args;
        }

        internal AvScanProfile GetProfile()
        {
            return _profile;
        }

        private string TranslateMonthDay(int day)
        {
            return string.Format(_translator.Translate("AvSchedulerMonthDay"), _translator.Translate("NumberPosition" + day));
        }

        private string TranslateProfile(AvScanProfile p)
        {
            return _translator.Translate("SchedulerProfileName" + p);
        }

        private string TranslateTime(int hours, int minutes)
        {
            // A fixed date only carries the time. Example: hours 14 and minutes 5 with the pattern
            // h:mm tt gives 2:05 PM.
            var time = new DateTime(1970, 1, 1);
            time = time.AddHours(hours);
            time = time.AddMinutes(minutes);
            return time.ToString(_translator.CurrentLanguage.DateTimeFormat.ShortTimePattern);
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private void CheckName()
        {
            // Validated with the invariant culture, whatever the current UI language is.
            var validationResult = _nameValidationRule.Validate(_name, System.Globalization.CultureInfo.InvariantCulture);

            if (!validationResult.IsValid)
            {
                _errorsContainer.SetErrors(nameof(Name), new[] { validationResult.ErrorContent.ToString() });
                return;
            }

            // When the name is valid, the container's stored errors are cleared so HasErrors can
            // become false again.
            _errorsContainer.ClearErrors();
        }

        private void CheckScan(Unit arg)
        {
            // Only sessions whose arguments carry this entry's TaskId match. While TaskId is
            // Guid.Empty nothing matches, even sessions that have no scheduler task id.
            var scans = _scanQueue.ScanSessionsSnapshot.Where(x => x.Args?.SchedulerTaskId == TaskId
                && TaskId != Guid.Empty).ToArray();

            // A running scan takes precedence over a queued one. When neither exists, the entry is
            // inactive and shows the last run date formatted in the current culture.
            if (scans.Any(x => x is IRunningScan))
            {
                IsActive = true;
                LastRunText = _translator.Translate("AvManageScans_Scanning");
            }
            else if (scans.Any(x => x is IQueuedScan))
            {
                IsActive = true;
                LastRunText = _translator.Translate("AvManageScans_Queued");
            }
            else
            {
                IsActive = false;
                LastRunText = _translator.TranslateFormat(
                    "AvSchedulerLastScan",
                    _lastRun == DateTime.MinValue ? _translator.Translate("AvSchedulerNotYetRun") : _lastRun.ToString(_translator.CurrentLanguage));
            }
        }
    }
}
