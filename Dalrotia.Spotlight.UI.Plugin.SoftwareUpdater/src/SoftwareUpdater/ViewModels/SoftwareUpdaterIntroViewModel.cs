/*
 * Drives the software updater intro page: it shows how long ago the last update attempt happened,
 * lets the user toggle automatic updates and start a scan, and navigates back to the security
 * tiles. State is loaded from the product updater and the settings model each time the view is
 * shown. Between visits, the updater's AutoUpdateToggled and LastUpdateAttemptChanged events keep
 * it current. Starting a scan records telemetry, marks the intro as seen when it is showing, and
 * hands control to the workflow.
 */
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Shared;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using System;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    public class SoftwareUpdaterIntroViewModel : SoftwareUpdaterViewModelBase
    {
        private readonly ISoftwareUpdaterWorkflow _softwareUpdaterWorkflow;
        private readonly IProductUpdater _productUpdater;
        private readonly ISoftwareUpdaterUiSettings _softwareUpdaterUiSettings;
        private readonly ISoftwareUpdaterSettingsModel _softwareUpdaterSettingsModel;
        /// <summary>
        /// Starts true; this class reads it in FindUpdates but never assigns it itself.
        /// </summary>
        private bool _showIntro = true;
        private bool _isAutoUpdateEnabled;
        private readonly INavigationService _navigationService;
        private readonly IClock _clock;
        private Functional.Maybe<UpdateAttempt> _lastUpdateAttempt;

        public SoftwareUpdaterIntroViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            ISecurityViewModel securityViewModel,
            ISoftwareUpdaterWorkflow softwareUpdaterWorkflow,
            IProductUpdater productUpdater,
            ISoftwareUpdaterUiSettings softwareUpdaterUiSettings,
            ISoftwareUpdaterSettingsModel softwareUpdaterSettingsModel,
            INavigationService navigationService,
            IClock clock,
            IProduct product)
            : base(telemetryService, translator, securityViewModel, product)
        {
            _softwareUpdaterWorkflow = softwareUpdaterWorkflow;
            _productUpdater = productUpdater;
            _softwareUpdaterUiSettings = softwareUpdaterUiSettings;
            _softwareUpdaterSettingsModel = softwareUpdaterSettingsModel;
            _navigationService = navigationService;
            _clock = clock;

            // The text is built from translations, so its name is added to the base class's list
            // of language-dependent properties.
            LanguageDependentProperties.Add(nameof(LastUpdateAttemptText));

            // These handlers push changes made elsewhere into this view model without waiting for
            // the next OnViewIsShown.
            _productUpdater.AutoUpdateToggled += OnAutoUpdateToggled;
            _productUpdater.LastUpdateAttemptChanged += OnLastUpdateAttemptChanged;
        }

        public ICommand FindUpdatesCommand => GetCommand(nameof(FindUpdatesCommand), FindUpdates);

        /// <summary>
        /// Returns to the security tiles page.
        /// </summary>
        public ICommand BackCommand => GetCommand(nameof(BackCommand), () =>
        {
            _navigationService.NavigateTo<SecurityTilesViewModel>();
        });

        public ICommand SetAutoUpdateCommand => GetCommand<bool?>(nameof(SetAutoUpdateCommand), SetAutoUpdate);

        public bool ShowIntro
        {
            get => _showIntro;
            set => SetProperty(ref _showIntro, value);
        }

        public bool IsAutoUpdateEnabled
        {
            get => _isAutoUpdateEnabled;
            set => SetProperty(ref _isAutoUpdateEnabled, value);
        }

        /// <summary>
        /// Picks a unit by the age of the attempt and truncates the count. For example, 45 seconds
        /// gives the just-now text, 59.9 minutes gives 59 minutes, 90 minutes gives 1 hour and 50
        /// hours gives 2 days. With no attempt recorded, the text is empty.
        /// </summary>
        public string LastUpdateAttemptText => LastUpdateAttempt
            .Select(attempt =>
            {
                // A timestamp later than the clock's current time gives a negative difference,
                // which falls into the just-now case.
                var diff = _clock.OffsetUtcNow - attempt.TimeStamp;

                if (diff < TimeSpan.FromMinutes(1))
                {
                    return Translation.Translate("SWULastUpdateJustNow");
                }

                string timeSpanText;

                if (diff < TimeSpan.FromHours(1))
                {
                    timeSpanText = Translation.TranslatePlural("TimeSpanMinuteMore", (long)diff.TotalMinutes);
                }
                else if (diff < TimeSpan.FromDays(1))
                {
                    timeSpanText = Translation.TranslatePlural("TimeSpanHourMore", (long)diff.TotalHours);
                }
                else
                {
                    timeSpanText = Translation.TranslatePlural("TimeSpanDayMore", (long)diff.TotalDays);
                }

                return Translation.TranslateFormat("SWULastUpdate", timeSpanText);
            })
            .ValueOrEmptyString();

        /// <summary>
        /// LastUpdateAttemptText is computed from this value, so the setter raises its change
        /// notification as well.
        /// </summary>
        private Functional.Maybe<UpdateAttempt> LastUpdateAttempt
        {
            get => _lastUpdateAttempt;
            set
            {
                SetProperty(ref _lastUpdateAttempt, value);
                RaisePropertyChanged(nameof(LastUpdateAttemptText));
            }
        }

        public override void OnViewIsShown()
        {
            // Reloaded every time the view is shown, so the relative age text and the auto-update
            // toggle are refreshed on each visit.
            LastUpdateAttempt = _productUpdater.GetLastUpdateAttempt();
            IsAutoUpdateEnabled = _softwareUpdaterSettingsModel.IsAutoUpdateEnabled;
            base.OnViewIsShown();
        }

        private void OnLastUpdateAttemptChanged(object sender, UpdateAttempt e)
        {
            LastUpdateAttempt = e;
        }

        private void FindUpdates()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "swu_findupdates"
            });

            // The intro is marked as seen only while it is showing; the scan starts in either
            // case.
            if (ShowIntro)
            {
                _softwareUpdaterUiSettings.WasIntroShown = true;
            }

            _softwareUpdaterWorkflow.StartScan();
        }

        private void SetAutoUpdate(bool? isEnabled)
        {
            // A null value, such as an indeterminate toggle, counts as disabled.
            var isAutoUpdateEnabled = isEnabled == true;

            TelemetryService.ToggleButtonClick(new TelemetryToggleButtonClickArgs
            {
                ButtonName = "swu_intro_autoupdate_toggle",
                NewState = isAutoUpdateEnabled ? ToggleButtonState.On : ToggleButtonState.Off,
            });

            // IsAutoUpdateEnabled is not changed here; it follows the updater's AutoUpdateToggled
            // event, handled in OnAutoUpdateToggled.
            _productUpdater.SetAutoUpdateAsync(isAutoUpdateEnabled, SettingChangeSource.Intro);
        }

        private void OnAutoUpdateToggled(object sender, AutoUpdateState state)
        {
            // A null state turns the toggle off.
            IsAutoUpdateEnabled = state?.IsEnabled ?? false;
        }
    }
}
