/*
 * Backs the software updater settings page by mirroring two things: the auto-update flag and the
 * list of products excluded from updates. The constructor subscribes to the updater's
 * AutoUpdateToggled event and the settings model's ProductsExcluded event, then seeds the flag
 * from the model. The excluded list is built from the model the first time ExcludedProducts is
 * read, and after that it is only edited in place. Adding exclusions just opens
 * SelectAppsListDataContext, and new items arrive through the ProductsExcluded event. Removal asks
 * the model first and trims the local list only when the model reports success.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings.Exclusion;
using DryIocAttributes;
using DynamicData;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings
{
    [Export, TransientReuse]
    public class SoftwareUpdaterSettingsViewModel : ViewModel
    {
        private readonly ISoftwareUpdaterSettingsModel _softwareUpdaterSettingsModel;
        private readonly ISelectAppsListItemFactory _selectAppsListItemFactory;
        /// <summary>
        /// Lazy, so GetExcludedProducts runs only on the first read of ExcludedProducts; later
        /// changes go through OnProductExcluded and RemoveExcludedApp rather than a rebuild.
        /// </summary>
        private readonly Lazy<ObservableCollection<SelectAppsListItem>> _excludedProducts;
        private readonly IProductUpdater _productUpdater;
        private readonly IAppCommandsDispatcher _appCommands;
        private bool _isAutoUpdateEnabled;

        /// <summary>
        ///     The logger associated with this class
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<SoftwareUpdaterSettingsViewModel>();

        public SoftwareUpdaterSettingsViewModel(IProductUpdater productUpdater, ISoftwareUpdaterSettingsModel softwareUpdaterSettingsModel, ISelectAppsListItemFactory selectAppsListItemFactory, ITelemetryServiceClient telemetryService, ITranslator translator, IAppCommandsDispatcher appCommands)
            : base(telemetryService, translator)
        {
            _productUpdater = productUpdater;
            _softwareUpdaterSettingsModel = softwareUpdaterSettingsModel;
            _selectAppsListItemFactory = selectAppsListItemFactory;
            _appCommands = appCommands;

            // OnProductExcluded reads ExcludedProducts, so if the event fires before any binding
            // has read the list, the lazy list is created from the model at that moment and the
            // event's products are then appended.
            _productUpdater.AutoUpdateToggled += OnAutoUpdateToggled;
            _softwareUpdaterSettingsModel.ProductsExcluded += OnProductExcluded;

            _excludedProducts = new Lazy<ObservableCollection<SelectAppsListItem>>(
                    () => new ObservableCollection<SelectAppsListItem>(
                        _softwareUpdaterSettingsModel.GetExcludedProducts()
                                                     .Select(_selectAppsListItemFactory.Create)));

            SelectAppsListDataContext = new SoftwareUpdaterSelectAppsListViewModel(_selectAppsListItemFactory, _softwareUpdaterSettingsModel);

            // Assigned through the property setter so the same change path runs here as for later
            // toggles from the updater.
            IsAutoUpdateEnabled = _softwareUpdaterSettingsModel.IsAutoUpdateEnabled;
        }

        /// <summary>
        /// An expression-bodied property, so each read creates a new command instance.
        /// </summary>
        public ICommand SetAutoUpdateCommand => new DelegateCommand<bool?>(SetAutoUpdateAsync);

        public ICommand AddExcludedAppCommand => new DelegateCommand(AddExcludedApp);

        public ICommand RemoveExcludedAppCommand => new DelegateCommand<ProductIdentifier>(RemoveExcludedApp);

        public bool IsAutoUpdateEnabled
        {
            get => _isAutoUpdateEnabled;
            set
            {
                // SetProperty returns true only on a real change, so IsAutoUpdateEnabledText is
                // re-announced only when the flag actually flips.
                if (SetProperty(ref _isAutoUpdateEnabled, value))
                    RaisePropertyChanged(nameof(IsAutoUpdateEnabledText));
            }
        }

        public SoftwareUpdaterSelectAppsListViewModel SelectAppsListDataContext { get; }

        /// <summary>
        /// Queries the model on every read and raises no change notification, so a binding sees the
        /// value from the moment it last read it.
        /// </summary>
        public bool IsDetectedProductsAvailable => _softwareUpdaterSettingsModel.GetDetectedProducts()
                                                                                .Any();

        public ObservableCollection<SelectAppsListItem> ExcludedProducts => _excludedProducts.Value;

        public string IsAutoUpdateEnabledText => IsAutoUpdateEnabled
                                                        ? Translation.Translate("SettingsSoftwareUpdaterAutoUpdateOn")
                                                        : Translation.Translate("SettingsSoftwareUpdaterAutoUpdateOff");

        /// <summary>
        /// async void because it is a command handler, and its caller cannot await it; that is why
        /// every exception is caught and logged here. A null parameter, as from an indeterminate
        /// toggle, is treated as false.
        /// </summary>
        private async void SetAutoUpdateAsync(bool? isEnabled)
        {
            try
            {
                await _productUpdater.SetAutoUpdateAsync(isEnabled ?? false, SettingChangeSource.Settings);

                // Runs only after SetAutoUpdateAsync completes without throwing; it dispatches the
                // ShowSettingsCommand command with the argument "SoftwareUpdater".
                await _appCommands.DispatchAsync("ShowSettingsCommand", "SoftwareUpdater");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to set Software updater Auto update state");
            }
        }

        private void AddExcludedApp()
        {
            SelectAppsListDataContext.Show();
        }

        private void RemoveExcludedApp(ProductIdentifier productId)
        {
            // A null id from the command parameter is ignored before the model is touched.
            if (productId == null)
                return;
            // The model decides first; when it returns false the local list is left as it is.
            if (_softwareUpdaterSettingsModel.RemoveExcludedProduct(productId))
            {
                // Materialised with ToList before RemoveMany so the collection is not changed
                // while it is being enumerated; every row whose Id equals productId is removed,
                // duplicates included.
                var productsToRemove = ExcludedProducts.Where(product => Equals(product.Id, productId))
                                                       .ToList();
                ExcludedProducts.RemoveMany(productsToRemove);
            }
        }

        private void OnAutoUpdateToggled(object sender, AutoUpdateState state)
        {
            // A null state is read as disabled.
            IsAutoUpdateEnabled = state?.IsEnabled ?? false;
        }

        private void OnProductExcluded(object sender, SoftwareUpdaterProductExcludedEventArgs e)
        {
            // Rows are appended in event order without checking for Ids already in the list.
            ExcludedProducts.AddRange(e.Products.Select(_selectAppsListItemFactory.Create));
        }
    }
}
