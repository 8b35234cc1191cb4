/*
 * Backs the software updater's scan result page. It holds the scanned app collection, shows it
 * through a filtered and sorted collection view, and drives a status banner and an update-multiple
 * button from the collection's state. Assigning Apps moves the event handlers from the old
 * collection to the new one, picks a filter mode, rebuilds the banner through the factory and
 * recomputes the button. After that, selection changes on the collection refresh only the button,
 * while StatesUpdated also rebuilds the banner. Each command first reports a telemetry event, then
 * hands off to the scan workflow, the product updater or a modal dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    public sealed class SoftwareUpdaterScanResultViewModel : SoftwareUpdaterViewModelBase
    {
        /// <summary>
        /// Owns the view exposed as AppsView. OnAppsFilter is attached in the constructor, and
        /// CustomSort is set each time UpdateAppsView runs.
        /// </summary>
        private readonly CollectionViewSource _appsViewSource = new CollectionViewSource();

        private readonly ISoftwareUpdaterWorkflow _softwareUpdaterWorkflow;
        private readonly IProductUpdater _productUpdater;
        private readonly INavigationService _navigationService;
        private readonly IStatusBannerViewModelFactory _statusBannerViewModelFactory;
        private readonly IMessageBox _messageBox;
        private readonly CancelSoftwareUpdatesDialogViewModel _cancelDialogViewModel;
        /// <summary>
        /// Empty placeholder until Apps is first assigned, so the first FilterMode assignment has a
        /// banner to call SetFilterMode on.
        /// </summary>
        private StatusBannerViewModel _statusBannerViewModel = new StatusBannerViewModel();

        /// <summary>
        /// The mode the view currently shows. It can differ from _preferredFilterMode when a
        /// collection reports all apps updated in previous sessions and ShowAll is forced.
        /// </summary>
        private AppsFilterMode _appsFilterMode = AppsFilterMode.ShowOutdated;
        /// <summary>
        /// Remembers the last choice made through ShowApps, so a newly assigned collection reuses
        /// it.
        /// </summary>
        private AppsFilterMode _preferredFilterMode = AppsFilterMode.ShowOutdated;

        private AppViewModelCollection _apps = new AppViewModelCollection();
        private string _updateMultipleActionText;
        private bool _isUpdateSelectedActionEnabled;
        private bool _isAutoUpdateEnabled;

        public ICommand RescanCommand => GetCommand(nameof(RescanCommand), Rescan);

        public ICommand RestartNowCommand => GetCommand(nameof(RestartNowCommand), RestartNow);

        public ICommand ShowAppsCommand => GetCommand(nameof(ShowAppsCommand), new DelegateCommand(ShowApps));

        public ICommand UpdateMultipleCommand => GetCommand(nameof(UpdateMultipleCommand), UpdateMultiple);

        public ICommand BackCommand => GetCommand(nameof(BackCommand), () => _navigationService.NavigateTo<SecurityTilesViewModel>());

        public ICommand CancelUpdateCommand => GetCommand(nameof(CancelUpdateCommand), CancelUpdate);

        /// <summary>
        /// SetAutoUpdate treats a null argument the same as false.
        /// </summary>
        public ICommand SetAutoUpdateCommand => GetCommand<bool?>(nameof(SetAutoUpdateCommand), SetAutoUpdate);

        public ICollectionView AppsView => _appsViewSource.View;

        public StatusBannerViewModel Banner
        {
            get => _statusBannerViewModel;
            set => SetProperty(ref _statusBannerViewModel, value);
        }

        public AppViewModelCollection Apps
        {
            get => _apps;
            set
            {
                // Must run before SetProperty, because it detaches handlers from the collection
                // still held in _apps. A null value throws here.
                UpdateAppsSubscriptions(value);

                SetProperty(ref _apps, value);

                // Decided before the banner is built, so the factory receives the final mode.
                // Example: if the preference is ShowOutdated and the collection reports
                // AreAllUpdatedInPreviousSessions, the view switches to ShowAll, but the
                // preference itself is left unchanged.
                FilterMode = value.AreAllUpdatedInPreviousSessions ? AppsFilterMode.ShowAll : _preferredFilterMode;
                Banner = _statusBannerViewModelFactory.Create(value, FilterMode, RescanCommand, RestartNowCommand, ShowAppsCommand, CancelUpdateCommand);

                // Recompute the state of the action.
                RefreshUpdateMultipleAction();

                // Notifies every binding, including AppsView. After UpdateAppsView points the
                // source at a new collection, that property returns a different view.
                RaiseAllPropertiesChanged();
            }
        }

        public bool IsUpdateSelectedActionEnabled
        {
            get => _isUpdateSelectedActionEnabled;
            set => SetProperty(ref _isUpdateSelectedActionEnabled, value);
        }

        public AppsFilterMode FilterMode
        {
            get => _appsFilterMode;
            set
            {
                // SetProperty's result is ignored, so the banner text and the view refresh run
                // even when the mode is unchanged.
                SetProperty(ref _appsFilterMode, value);
                Banner.SetFilterMode(value);
                UpdateAppsView();
            }
        }

        public bool IsAutoUpdateEnabled
        {
            get => _isAutoUpdateEnabled;
            set => SetProperty(ref _isAutoUpdateEnabled, value);
        }

        public string UpdateMultipleActionText
        {
            get => _updateMultipleActionText;
            set => SetProperty(ref _updateMultipleActionText, value);
        }

        public SoftwareUpdaterScanResultViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, ISecurityViewModel securityViewModel, ISoftwareUpdaterWorkflow softwareUpdaterWorkflow, IProductUpdater productUpdater,
            INavigationService navigationService, IStatusBannerViewModelFactory statusBannerViewModelFactory, IMessageBox messageBox,
            IProduct product, CancelSoftwareUpdatesDialogViewModel cancelDialogViewModel)
            : base(telemetryService, translator, securityViewModel, product)
        {
            _softwareUpdaterWorkflow = softwareUpdaterWorkflow;
            _productUpdater = productUpdater;
            _navigationService = navigationService;
            _statusBannerViewModelFactory = statusBannerViewModelFactory;
            _messageBox = messageBox;
            _cancelDialogViewModel = cancelDialogViewModel;

            // Auto-update state reaches this class only through this event. Nothing else here
            // writes IsAutoUpdateEnabled, SetAutoUpdate included.
            _productUpdater.AutoUpdateToggled += OnAutoUpdateToggled;
            _appsViewSource.Filter += OnAppsFilter;
            // The initial empty collection is bound but not subscribed to. Handlers attach when
            // Apps is first assigned.
            _appsViewSource.Source = _apps;
            RefreshUpdateMultipleAction();
        }

        private void RefreshUpdateMultipleAction()
        {
            // Example: with two outdated apps, one selected and none updating, the action is
            // enabled. If any app is updating, it is disabled whatever the selection.
            IsUpdateSelectedActionEnabled = !Apps.HasUpdatingApps && Apps.IsAnyOutdatedSelected;
           
            // Example: with three outdated apps and two selected, the text is the update-selected
            // one. With all outdated apps selected, or with no outdated apps, it is the update-all
            // one.
            var updateLocId = Apps.HasOutdatedApps && !Apps.AreAllOutdatedSelected
                ? "SWUScanResultOverviewUpdateSelectedAction"
                : "SWUScanResultOverviewUpdateAllAction";

            UpdateMultipleActionText = Translation.Translate(updateLocId);
        }

        private void Rescan()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                         {
                                             ButtonName = "swu_rescan",
                                         });
            _softwareUpdaterWorkflow.StartScan();
        }

        private void RestartNow()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                         {
                                             ButtonName = "swu_restart",
                                         });
            TelemetryService.ShowPopup(new TelemetryShowPopupArgs { Popup = "swu_restart" });
            _messageBox.Show(MessageBoxDialog.RestartSoftwareUpdater, OnRestartDialogClose);
        }

        private void OnRestartDialogClose(ModalDialogResultEventArgs args)
        {
            // Only Secondary (restart) and Tertiary (later) are logged. Any other result sends no
            // telemetry, and this handler does nothing beyond logging.
            if (args.Result == ModalDialogResult.Secondary)
            {
                TelemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs
                                                  {
                                                      Popup = "swu_restart",
                                                      ButtonName = "swu_restart",
                                                  });
            }
            else if (args.Result == ModalDialogResult.Tertiary)
            {
                TelemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs
                                                  {
                                                      Popup = "swu_restart",
                                                      ButtonName = "swu_later",
                                                  });
            }
        }

        private void ShowApps()
        {
            // Toggles relative to the mode on screen, not the stored preference: ShowAll becomes
            // ShowOutdated, anything else becomes ShowAll. Storing the value first lets the choice
            // carry over to the next Apps assignment.
            _preferredFilterMode = FilterMode == AppsFilterMode.ShowAll ? AppsFilterMode.ShowOutdated : AppsFilterMode.ShowAll;
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                         {
                                             ButtonName = _preferredFilterMode == AppsFilterMode.ShowAll ? "swu_showall" : "swu_showoutdated",
                                         });
            FilterMode = _preferredFilterMode;
        }

        private void UpdateMultiple()
        {
            // Logged as update-selected when at least one outdated app is left unselected, and as
            // update-all otherwise.
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                         {
                                             ButtonName = _apps.Any(app => !app.IsSelected && app.IsOutdated) ? "swu_updateselected" : "swu_updateall",
                                         });

            // Only apps that are both selected and outdated are sent, ordered by
            // AppViewModelComparer, the same comparer the list view sorts by. The query is lazy
            // and is evaluated when the updater enumerates it.
            var idsToUpdate = _apps.Where(app => app.IsSelected && app.IsOutdated)
                                   .OrderBy(app => app, AppViewModelComparer.Instance)
                                   .Select(app => app.Id);

            _productUpdater.StartUpdateMultipleAsync(idsToUpdate);
        }

        private void CancelUpdate()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                         {
                                             ButtonName = "swu_cancel",
                                         });
            TelemetryService.ShowPopup(new TelemetryShowPopupArgs { Popup = "swu_cancel" });
            _messageBox.Show(_cancelDialogViewModel, OnCancelUpdateDialogClose);
        }

        private void OnCancelUpdateDialogClose(ModalDialogResultEventArgs args)
        {
            // Secondary confirms cancelling the queued updates. Every other result is logged as
            // keep updating and leaves the queue alone.
            if (args.Result == ModalDialogResult.Secondary)
            {
                TelemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs
                                                  {
                                                      Popup = "swu_cancel",
                                                      ButtonName = "swu_cancel",
                                                  });
                _productUpdater.CancelQueuedUpdates();
            }
            else
            {
                TelemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs
                                                  {
                                                      Popup = "swu_cancel",
                                                      ButtonName = "swu_keepupdating",
                                                  });
            }
        }

        private void SetAutoUpdate(bool? isEnabled)
        {
            TelemetryService.ToggleButtonClick(new TelemetryToggleButtonClickArgs
                                               {
                                                   ButtonName = "swu_scanresults_autoupdate_toggle",
                                                   NewState = isEnabled == true ? ToggleButtonState.On : ToggleButtonState.Off,
                                               });
            // Null and false both mean off, for telemetry and for the setting. The toggle's bound
            // state is not set here; it follows the AutoUpdateToggled event.
            _productUpdater.SetAutoUpdateAsync(isEnabled == true, SettingChangeSource.ScanResult);
        }

        private void OnAppsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the two selection properties trigger a refresh. Changes in updating state
            // arrive through StatesUpdated, which also rebuilds the banner.
            if (args.PropertyName == nameof(AppViewModelCollection.AreAllOutdatedSelected) || args.PropertyName == nameof(AppViewModelCollection.IsAnyOutdatedSelected))
            {
                RefreshUpdateMultipleAction();
            }
        }

        private void OnAppsStatesUpdated(object sender, System.EventArgs args)
        {
            // The banner is rebuilt rather than modified, because its text, style and button are
            // fixed at construction. It keeps the current filter mode.
            Banner = _statusBannerViewModelFactory.Create(Apps, FilterMode, RescanCommand, RestartNowCommand, ShowAppsCommand, CancelUpdateCommand);
            RefreshUpdateMultipleAction();
        }

        private void OnAppsFilter(object sender, FilterEventArgs args)
        {
            // ShowAll accepts everything, and an item that isn't an AppViewModel is always
            // accepted. Otherwise an app is shown only if its InitialState is updatable, not its
            // current IsOutdated flag. The filter is reapplied only when the view is refreshed.
            args.Accepted = _appsFilterMode == AppsFilterMode.ShowAll
                            || !(args.Item is AppViewModel app) || app.InitialState.IsUpdatable();
        }

        /// <summary>
        /// A null state counts as disabled.
        /// </summary>
        private void OnAutoUpdateToggled(object sender, AutoUpdateState state) => IsAutoUpdateEnabled = state?.IsEnabled ?? false;

        private void UpdateAppsSubscriptions(AppViewModelCollection newApps)
        {
            // If the same collection is assigned again, its handlers are removed and then added
            // back, so they are never attached twice.
            if (_apps != null)
            {
                _apps.StatesUpdated -= OnAppsStatesUpdated;
                ((INotifyPropertyChanged)_apps).PropertyChanged -= OnAppsPropertyChanged;
            }

            newApps.StatesUpdated += OnAppsStatesUpdated;
            ((INotifyPropertyChanged)newApps).PropertyChanged += OnAppsPropertyChanged;
        }

        private void UpdateAppsView()
        {
            // The cast relies on the view being a ListCollectionView, which WPF creates for IList
            // sources. CustomSort is set after Source because switching to another collection
            // yields a new view. Refresh reapplies both the filter and the sort.
            _appsViewSource.Source = _apps;
            ((ListCollectionView)_appsViewSource.View).CustomSort = AppViewModelComparer.Instance;
            _appsViewSource.View.Refresh();
        }
    }
}
