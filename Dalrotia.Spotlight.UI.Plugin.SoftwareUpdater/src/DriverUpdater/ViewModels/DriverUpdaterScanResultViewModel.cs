/*
 * Backs the driver scan result page. Assigning DriverResults makes UpdateResults turn the audio
 * and general drivers among the scanned products into DriverListElement items, and
 * FilteredCollectionView shows the outdated or just-touched items unless all drivers are shown, in
 * which case it also groups them by type. Single updates run through the workflow and come back
 * through UpdateDriverElement, which moves the counters, the reboot flag and the failed set. Batch
 * updates go to the proxy view model after a license check. The counters _outdatedCount,
 * _upToDateCount and _checkedItemCount feed the header texts and the update-all button, so each
 * change to them re-raises those properties.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    using Dalrotia.Acp.Resources.ConnectClient;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Connect;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Licensing;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
    using Product = Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts.Product;
    using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Core.Ui.Foundation;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.Common.Url;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
    using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services;
    using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels.ModalDialogs;
    using Dalrotia.Spotlight.UI.Resources;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
    using DryIocAttributes;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;

    [ExportEx]
    public class DriverUpdaterScanResultViewModel : DriverUpdaterViewModelBase
    {
        /// <summary>
        /// UIDs of drivers whose latest single update failed; clicks that retry these are not
        /// counted toward the upsell limit, and a later success removes them.
        /// </summary>
        private readonly HashSet<string> _failedGUID = new HashSet<string>();
        private readonly INavigationService _navigationService;
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;
        private readonly IMessageBox _messageBox;
        private readonly ILicenseServiceClient _licenseService;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IZalneTiaFeature _zalneTiaFeature;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IDriverUpdaterWorkflow _driverUpdaterWorkflow;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly BitmapImageConverter _imageConverter;
        /// <summary>
        /// Groups items by their GroupType property, and is attached to the view only while all
        /// drivers are shown.
        /// </summary>
        private readonly PropertyGroupDescription _groupDesc = new PropertyGroupDescription("GroupType");
        /// <summary>
        /// Number of items that are both checked and outdated, recomputed by UpdateCheckedCount; it
        /// drives the state and text of the update-all button.
        /// </summary>
        private int _checkedItemCount;
        private int _outdatedCount;
        private int _upToDateCount;
        private bool _areAllDriversShown;
        private bool _isProUser;
        /// <summary>
        /// Set while a single update runs; another single click during that time shows the upsell
        /// dialog instead of starting a second update.
        /// </summary>
        private bool _isUpdateInProgress;
        private bool _isRebootRequired;
        private List<Product> _driverResults = new List<Product>();
        /// <summary>
        /// Counted single-update clicks; every third counted click shows the upsell dialog instead
        /// of updating.
        /// </summary>
        private int _updateClickCount;

        /// <summary>
        /// Replaced rather than cleared by UpdateResults, so FilteredCollectionView fetches the
        /// default view of whichever instance is current.
        /// </summary>
        private ObservableCollection<DriverListElement> _itemsCollection = new ObservableCollection<DriverListElement>();

        public DriverUpdaterScanResultViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            INavigationService navigationService,
            IDriverUpdaterWorkflow driverUpdaterWorkflow,
            ILicenseServiceClient licenseServiceClient,
            ILicenseFeatureProvider licenseFeatureProvider,
            IZalneTiaFeature zalneTiaFeature,
            IMessageBox messageBox,
            IUpsellFlow upsellFlow,
            IViewResolver viewResolver,
            BitmapImageConverter imageConverter,
            IProduct product)
            : base(telemetryService, translationManager, performanceViewModel, viewResolver, product)
        {
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
            _navigationService = navigationService;
            _messageBox = messageBox;
            _licenseFeatureProvider = licenseFeatureProvider;
            _licenseService = licenseServiceClient;
            _zalneTiaFeature = zalneTiaFeature;
            _upsellFlow = upsellFlow;
            _driverUpdaterWorkflow = driverUpdaterWorkflow;
            _telemetryService = telemetryService;
            _imageConverter = imageConverter;

            // Keeps IsProUser in step with license changes for as long as this view model lives.
            _licenseService.LicenseChanged += OnLicenseChanged;

            // Registers the translated header and button texts as language dependent; per-item
            // texts are refreshed separately in OnLanguageChanged.
            LanguageDependentProperties.AddRange(new[]
            {
                nameof(StatusTitle),
                nameof(StatusSubTitle),
                nameof(UpdateAllButtonText),
                nameof(HideShowText)
            });
        }

        /// <summary>
        ///     Status Text Title to show in the header
        /// </summary>
        public string StatusTitle
        {
            get
            {
                // With zero outdated drivers the all-up-to-date text is shown, otherwise the
                // plural form chosen by the outdated count.
                return _outdatedCount == 0 ? Translation.Translate("DriverUpdaterAllUptodate")
                    : Translation.TranslatePlural("DriverUpdaterResultInformation", _outdatedCount);
            }
        }

        /// <summary>
        ///     Status Text Subtitle to show in the header
        /// </summary>
        public string StatusSubTitle
        {
            // Formats with the total number of displayed drivers, e.g. 7 up to date plus 3
            // outdated gives 10.
            get { return Translation.TranslateFormat("DriverUpdaterResultInfoScan", _upToDateCount + OutdatedCount); }
        }

        /// <summary>
        /// Needs at least one checked outdated driver and no pending reboot, so a successful update
        /// that needs a reboot disables batch updates.
        /// </summary>
        public bool IsUpdateAllButtonEnabled
            => _checkedItemCount > 0 && !IsRebootRequired;

        public string UpdateAllButtonText
        {
            get
            {
                // Shows the update-all text when every outdated driver is checked; e.g. 3 of 5
                // checked gives the update-selected text.
                return _checkedItemCount >= _outdatedCount
                    ? Translation.Translate("DriverUpdaterUpdateAll")
                    : Translation.Translate("DriverUpdaterUpdateSelected");
            }
        }

        public string HideShowText
        {
            get { return !AreAllDriversShown ? Translation.Translate("DriverUpdaterShowall") : Translation.Translate("DriverUpdaterHideothers"); }
        }

        public bool AreAllDriversShown
        {
            get { return _areAllDriversShown; }
            set
            {
                // The view and grouping are refreshed even when the value is unchanged, so
                // assigning false in UpdateResults also re-applies the filter to the new
                // collection.
                SetProperty(ref _areAllDriversShown, value);
                RaisePropertyChanged(nameof(HideShowText));
                RefreshCollectionView();
            }
        }

        public bool IsRebootRequired
        {
            get { return _isRebootRequired; }
            set
            {
                SetProperty(ref _isRebootRequired, value);
                RaisePropertyChanged(nameof(IsUpdateAllButtonEnabled));
            }
        }

        public ICommand UpdateSingleCommand => GetCommand<string>(nameof(UpdateSingleCommand), clickedGuid =>
        {
            // Clicks carry the driver UID; an unknown UID is ignored without counting the click.
            DriverListElement item = _itemsCollection.FirstOrDefault(d => d.UID == clickedGuid);

            if (item == null)
            {
                return;
            }

            // Retries of failed drivers are never counted.
            if (!_failedGUID.Contains(clickedGuid))
            {
                _updateClickCount++;
            }

            // Only one single update runs at a time; ShowPrimeUpsellDialog without tooManyTries
            // takes this click back off the count.
            if (_isUpdateInProgress)
            {
                ShowPrimeUpsellDialog();
                return;
            }
            // Every third counted click is blocked: clicks 1 and 2 update, click 3 shows the
            // dialog and keeps the count, click 4 updates again, and click 6 is blocked.
            if (!_failedGUID.Contains(clickedGuid) && _updateClickCount != 0 && (_updateClickCount % 3) == 0)
            {
                ShowPrimeUpsellDialog(true);
                return;
            }

            _isUpdateInProgress = true;
            item.IsUpdating = true;

            // The continuation reads task.Result, applies it with UpdateDriverElement and then
            // frees the slot for the next single update.
            _driverUpdaterWorkflow.StartUpdateSingleAsync(item).ContinueWith(task =>
            {
                UpdateDriverElement(task.Result);
                _isUpdateInProgress = false;
            });
        });

        public ICommand UpdateAllCommand => GetCommand<string>(nameof(UpdateAllCommand), x =>
        {
            // The license is read once and used both to refresh IsProUser and to decide whether
            // the batch update is allowed.
            var license = _licenseService.GetMainLicense()?.License;
            CheckLicenseState(license);

            if (!IsUpdateAllAllowed(license))
            {
                StartUpsellFlow();
                return;
            }

            // Only checked items that are still outdated are handed over, together with the
            // current outdated total.
            var driversToBeUpdates = _itemsCollection.Where(driver => driver.IsChecked && driver.IsOutdated).ToList();
            _driverUpdaterProxyViewModel.ShowUpdateProgressView(driversToBeUpdates, OutdatedCount);
        });

        public ICommand HideShowButton => GetCommand(nameof(HideShowButton), () =>
        {
            AreAllDriversShown = !AreAllDriversShown;
        });

        public ICommand RebootComputer => GetCommand(nameof(RebootComputer), () =>
        {
            _messageBox.Show(MessageBoxDialog.RestartRequired);
        });

        public ICommand BackCommand => GetCommand(nameof(BackCommand), () =>
        {
            _navigationService.NavigateTo<PerformanceTilesViewModel>();
        });

        public int OutdatedCount
        {
            get { return _outdatedCount; }
            set
            {
                // Both header texts and the button text depend on the outdated count, so they are
                // re-raised along with it.
                SetProperty(ref _outdatedCount, value);
                RaisePropertyChanged(nameof(StatusTitle));
                RaisePropertyChanged(nameof(StatusSubTitle));
                RaisePropertyChanged(nameof(UpdateAllButtonText));
            }
        }

        public bool IsProUser
        {
            get { return _isProUser; }
            set
            {
                SetProperty(ref _isProUser, value);
            }
        }

        public List<Product> DriverResults
        {
            get => _driverResults;
            set
            {
                // Assigning a list rebuilds all items, counters and the filter through
                // UpdateResults; changing the list in place does not.
                _driverResults = value;
                UpdateResults();
            }
        }

        /// <summary>
        /// Gets collection view for displayed items that can be filtered by status
        /// </summary>
        public ICollectionView FilteredCollectionView
        {
            get
            {
                // Each read fetches the default view of the current collection and sets its filter
                // again.
                var view = CollectionViewSource.GetDefaultView(_itemsCollection);

                // Hides only up-to-date drivers that were not touched in this session; outdated
                // drivers, and drivers updated or failed in this session, stay visible.
                view.Filter = driver => AreAllDriversShown || ((DriverListElement)driver).IsOutdated || ((DriverListElement)driver).WasUpdatedInThisSession;

                return view;
            }
        }

        public void UpdateDriverElement(DriverUpdateResult updateResult)
        {
            // Only the first update info is used; a null result, empty infos or an unknown
            // hardware id change nothing.
            DriverUpdateInfo updateInfo = updateResult?.UpdateInfos?.FirstOrDefault();
            if (updateInfo != null)
            {
                // Items are matched by comparing their UID with the driver hardware id from the
                // update info.
                DriverListElement driverItem = _itemsCollection.FirstOrDefault(d => d.UID == updateInfo.DriverHardwareId);

                if (driverItem != null)
                {
                    UpdateDriverElement(driverItem, updateInfo.Successful, updateResult.RebootNeeded);
                }
            }
        }

        public void UpdateDriverElement(DriverListElement driverItem, bool wasSuccess, bool rebootNeeded)
        {
            if (wasSuccess)
            {
                // A success moves one driver from the outdated count to the up-to-date count and
                // unchecks it, so the recount below relabels or disables the update-all button as
                // needed.
                driverItem.IsOutdated = false;
                driverItem.IsUpdating = false;
                driverItem.IsChecked = false;
                driverItem.WasUpdatedInThisSession = true;
                _upToDateCount++;
                OutdatedCount--;
                // Overwrites the flag with this result's value, so a later update that needs no
                // reboot clears it again.
                IsRebootRequired = rebootNeeded;
                UpdateCheckedCount();

                // Leaving the failed set makes future clicks on this driver count toward the
                // upsell limit again.
                if (_failedGUID.Contains(driverItem.UID))
                {
                    _failedGUID.Remove(driverItem.UID);
                }
            }
            else
            {
                // A failure keeps the driver outdated and its checkbox as it was, leaves the
                // counts unchanged, and marks the driver as touched so the filter keeps showing
                // it.
                driverItem.IsOutdated = true;
                driverItem.IsUpdating = false;
                driverItem.WasUpdatedInThisSession = true;
                if (!_failedGUID.Contains(driverItem.UID))
                {
                    _failedGUID.Add(driverItem.UID);
                }
            }
        }


        /// <summary>
        /// Is overridden to refresh language dependent properties
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Each driver item refreshes its own translated texts, which are not part of
            // LanguageDependentProperties.
            _itemsCollection.ForEach((DriverListElement item) => item.UpdateLanguage());
        }

        /// <inheritdoc />
        public override void OnShowView(object previousViewModel)
        {
            // The license state and all bindings are refreshed each time the page appears.
            CheckLicenseState();
            RaiseAllPropertiesChanged();
            base.OnShowView(previousViewModel);
        }

        private void UpdateResults()
        {
            var driverElements = new List<DriverListElement>();
            var outdatedDrivers = new List<Dictionary<string, string>>();

            // Only drivers in the audio or general groups are shown, with outdated ones first.
            var displayedDrivers = _driverResults.Where(product => product.IsDriver)
                .Where(driver => driver.Group.HasFlag(ProductGroups.Audio) || driver.Group.HasFlag(ProductGroups.General))
                .OrderByDescending(driver => driver.IsOutDated);

            var displayedOutdatedProductsCount = 0;
            var displayedUptodateProductsCount = 0;
            foreach (var driver in displayedDrivers)
            {
                // A new item starts checked exactly when it is outdated, so the batch update
                // initially covers every outdated displayed driver.
                var driverElement = new DriverListElement
                {
                    Title = driver.DisplayName,
                    CurrentVersion = driver.DisplayVersion,
                    Icon = _imageConverter.Base64ToImage(driver.DisplayIcon),
                    IsOutdated = driver.IsOutDated, 
                    WasUpdatedInThisSession = false, 
                    UID = driver.Guid,
                    GroupTypeID = driver.DriverClass,
                    IsChecked = driver.IsOutDated
                };

                if (driver.IsOutDated)
                {
                    displayedOutdatedProductsCount++;
                    // The name and category of each outdated driver are collected for telemetry.
                    var outdatedProduct = new Dictionary<string, string>
                    {
                        {"product_name", driverElement.Title},
                        {"category_name", driverElement.GroupType}
                    };
                    outdatedDrivers.Add(outdatedProduct);
                }
                else
                {
                    displayedUptodateProductsCount++;
                }

                // A checkbox change on any item triggers a recount of the checked outdated items.
                driverElement.PropertyChanged += OnDriverPropertyChanged;
                driverElements.Add(driverElement);
            }

            // Scan telemetry is sent only while the previous collection is empty, so rebuilding a
            // non-empty list reports nothing.
            if (!_itemsCollection.Any())
            {
                _telemetryService.DriverUpdaterScan(new TelemetryDriverUpdaterScanArgs
                {
                    IsScanStart = false,
                    OutdatedCount = outdatedDrivers.Count,
                    Products = outdatedDrivers,
                    ResultType = "success"
                });
            }

            // The counters come from displayed drivers only, not from all scanned products.
            _itemsCollection = new ObservableCollection<DriverListElement>(driverElements);
            OutdatedCount = displayedOutdatedProductsCount;
            _upToDateCount = displayedUptodateProductsCount;
            // Resets the page to the outdated-only view; through the setter this also removes
            // grouping and refreshes the filter.
            AreAllDriversShown = false;
            UpdateCheckedCount();
        }

        private void RefreshCollectionView()
        {
            if (AreAllDriversShown)
            {
                FilteredCollectionView.GroupDescriptions.Add(_groupDesc);
            }
            else
            {
                FilteredCollectionView.GroupDescriptions.Remove(_groupDesc);
            }

            FilteredCollectionView.Refresh();
        }

        private void UpdateCheckedCount()
        {
            // An item counts only if it is both checked and still outdated.
            _checkedItemCount = _itemsCollection.Where(item => item.IsChecked && item.IsOutdated).Count();
            RaisePropertyChanged(nameof(UpdateAllButtonText));
            RaisePropertyChanged(nameof(IsUpdateAllButtonEnabled));
        }

        private void CheckLicenseState(LicenseInformation license = null)
        {
            // Without a passed or available main license, IsProUser keeps its previous value.
            license = license ?? _licenseService?.GetMainLicense()?.License;
            if (license != null)
            {
                // A pro license that is also ad-free does not count as pro here.
                IsProUser = license.IsPro() && !license.IsAdFree();
            }
        }

        private bool IsUpdateAllAllowed(LicenseInformation mainLicense)
        {
            // While this feature is active, the ManualDriverUpdate feature alone decides;
            // otherwise the same pro-and-not-ad-free rule as IsProUser applies, and a null license
            // is refused.
            if (_zalneTiaFeature.IsActive(mainLicense))
            {
                return _licenseFeatureProvider.HasFeature(LicenseFeature.ManualDriverUpdate);
            }

            return mainLicense != null && mainLicense.IsPro() && !mainLicense.IsAdFree();
        }

        private void ShowPrimeUpsellDialog(bool tooManyTries = false)
        {
            // A click blocked because an update is in progress is taken back, so it does not count
            // toward the third-click limit; the too-many-tries case keeps it.
            if (!tooManyTries)
            {
                --_updateClickCount;
            }

            _messageBox.Show(ViewModel.GetViewModel<DriverUpdaterGoPrimeDialogViewModel>(), e =>
            {
                // Only the primary dialog button starts the upsell flow.
                if (e.Result == ModalDialogResult.Primary)
                {
                    StartUpsellFlow();
                }
            });
        }

        private void StartUpsellFlow()
        {
            _upsellFlow.RunAsync(UrlSource.DriverUpdater);
        }

        private void OnDriverPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DriverListElement.IsChecked))
            {
                UpdateCheckedCount();
            }
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            CheckLicenseState();
        }
    }
}
