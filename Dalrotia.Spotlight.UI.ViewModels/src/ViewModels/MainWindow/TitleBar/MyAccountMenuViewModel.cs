/*
 * Backs the title bar's account popup. The constructor builds four fixed sets of popup items, each
 * bound to an app command or a product URL. It subscribes to title bar actions, license changes
 * and profile changes. License changes rebuild Items on the UI scheduler from the general items
 * plus the set that matches the pro and UK checks. Profile changes put the user's name on the
 * first general item, derive the logged-in flag from the mail address and recompute IsVisible,
 * which needs a loaded profile plus both the Settings and Shield title bar actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.MyAccountMenu;
using Dalrotia.Spotlight.Core.Ui.TitleBar.Popup;
using Dalrotia.Spotlight.Core.Ui.Telemetry;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TitleBar
{
    [ExportEx(typeof(IMyAccountMenuViewModel))]
    public class MyAccountMenuViewModel : DisposableViewModel, IMyAccountMenuViewModel, IHasPopup
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<MyAccountMenuViewModel>();
        private readonly ILicenseServiceClient _licenseService;
        /// <summary>
        /// Index 0 of _generalItems has no LocId; its text comes from CustomText in UpdateProfile,
        /// so it must stay first.
        /// </summary>
        private readonly PopupItemViewModel[] _generalItems;
        private readonly PopupItemViewModel[] _freeUserItems;
        private readonly PopupItemViewModel[] _proUserItems;
        private readonly PopupItemViewModel[] _proUkUserItems;
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly ITelemetry _telemetry;
        private readonly ITitleBarModel _titleBarModel;
        private readonly IRegionInfoProvider _regionInfoProvider;
        private readonly IScheduler _uiScheduler;
        private readonly IUserProfileModel _userProfileModel;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        /// <summary>
        /// Stays false until a profile with a value arrives, which keeps the popup hidden whatever
        /// the title bar actions are.
        /// </summary>
        private bool _isProfileReady;
        private bool _isVisible;
        private bool _isUserLoggedIn;

        public MyAccountMenuViewModel(
            ILicenseServiceClient licenseService,
            IUserProfileModel userProfileModel,
            ITaskRunner taskRunner,
            ITranslator translator,
            IAppCommandsDispatcher appCommands,
            IProductUrlManager productUrlManager,
            IUserRegistrationFlow registrationFlow,
            ITelemetry telemetry,
            [ImportEx("UiScheduler")] IScheduler uiScheduler,
            ITitleBarModel titleBarModel,
            IRegionInfoProvider regionInfoProvider,
            IReadOnlyProductFeatureSet productFeatureSet)
        {
            _licenseService = licenseService;
            _userProfileModel = userProfileModel;
            _registrationFlow = registrationFlow;
            _telemetry = telemetry;
            _titleBarModel = titleBarModel;
            _regionInfoProvider = regionInfoProvider;
            _uiScheduler = uiScheduler;
            _productFeatureSet = productFeatureSet;

            _generalItems = new []
            {
                new PopupItemViewModel(translator)
                {
                    Command = new InvokeOnceAsyncCommand(taskRunner, () => appCommands.DispatchAsync("ShowAccountPageCommand")),
                    HasSeparator = false,
                },
                new PopupItemViewModel(translator)
                {
                    LocId = "MyAccountManageDevices",
                    Command = new InvokeOnceAsyncCommand(taskRunner, () => appCommands.DispatchAsync(
                        "ShowAccountPageCommand", "devices-tab")),
                },
            };

            // Read once here, so a later change to the feature set does not alter the label or
            // command of the free-user item.
            var shouldUseGetProButton = ShouldUseGetProButton();

            _freeUserItems = new []
            {
                new PopupItemViewModel(translator)
                {
                    // The label and the dispatched command follow the same flag; for example, true
                    // gives "MyAccountGetPro" with "ShowProPageCommand".
                    LocId = shouldUseGetProButton ? "MyAccountGetPro" : "MyAccountGetPrime",
                    Command = new InvokeOnceAsyncCommand(taskRunner, () => appCommands.DispatchAsync(
                        shouldUseGetProButton ? "ShowProPageCommand" : "ShowPrimePageCommand")),
                },
            };

            _proUserItems = new[]
            {
                new PopupItemViewModel(translator)
                {
                    LocId = "MyAccountRenewalSettings",
                    Command = new InvokeOnceAsyncCommand(taskRunner, () => appCommands.DispatchAsync(
                        "ShowAccountPageCommand", "profile-tab")),
                },
            };

            // Shown to pro users in the GB region instead of _proUserItems; both sets open the
            // account page, on "plans-tab" here and on "profile-tab" there.
            _proUkUserItems = new[]
            {
                new PopupItemViewModel(translator)
                {
                    LocId = "MyAccountHowToCancelRenewal",
                    Command = new InvokeOnceDelegateCommand(productUrlManager.OpenHowToCancelRenewal),
                },
                new PopupItemViewModel(translator)
                {
                    LocId = "MyAccountRenewalSettings",
                    Command = new InvokeOnceAsyncCommand(taskRunner, () => appCommands.DispatchAsync(
                        "ShowAccountPageCommand", "plans-tab")),
                },
                new PopupItemViewModel(translator)
                {
                    LocId = "MyAccountCancelAndRefund",
                    Command = new InvokeOnceDelegateCommand(productUrlManager.OpenCustomerService),
                }
            };

            RegisterCommand = new DelegateCommand(Register);

            // Each subscription is kept through AddAnchor; a title bar action change only
            // recomputes visibility, while a license change rebuilds the item list.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(_ => UpdateVisibility()));
            AddAnchor(licenseService.LicenseChangedFeed.Subscribe(_ => UpdateItems()));
            // Empty profile results are filtered out, and UpdateProfile is moved onto the UI
            // scheduler because it raises property change notifications.
            AddAnchor(Observable
                .FromEventPattern(h => userProfileModel.ProfileChanged += h, h => userProfileModel.ProfileChanged -= h)
                .Select(_ => userProfileModel.GetProfileInfo())
                .Where(x => x.HasValue())
                .ObserveOn(uiScheduler)
                .Subscribe(UpdateProfile));

            AddAnchors(_generalItems);
            AddAnchors(_freeUserItems);
            AddAnchors(_proUserItems);
            AddAnchors(_proUkUserItems);
            // Populates Items once at construction; the work is queued on the UI scheduler, so
            // Items stays empty until it runs.
            UpdateItems();
        }

        public ObservableCollection<PopupItemViewModel> Items { get; } = new ObservableCollection<PopupItemViewModel>();

        /// <summary>
        /// Both flags are derived from _isUserLoggedIn and have no backing field of their own, so
        /// UpdateProfile raises their change notifications itself.
        /// </summary>
        public bool IsRegisterButtonVisible => !(_isUserLoggedIn);
        public bool IsAccountButtonVisible => _isUserLoggedIn;

        public ICommand RegisterCommand { get; }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        private void UpdateProfile(Maybe<ProfileInfoData> maybeProfileInfo)
        {
            maybeProfileInfo.MatchSome(profileInfo =>
            {
                _generalItems[0].CustomText = profileInfo.FirstName + " " + profileInfo.LastName;
                // A profile whose mail address is empty or only whitespace counts as not logged
                // in, even though a name is still shown.
                _isUserLoggedIn = !String.IsNullOrWhiteSpace(profileInfo.MailAddress);
                RaisePropertyChanged(nameof(IsAccountButtonVisible));
                RaisePropertyChanged(nameof(IsRegisterButtonVisible));
                _isProfileReady = true;
                UpdateVisibility();
            });
        }

        private void UpdateItems()
        {
            // The license and region are read on the calling thread, which can be a license feed
            // callback; only the collection work is scheduled.
            var isPro = IsPro();
            var isUkRegion = IsUkRegion();

            _logger.Debug("Items visibility: {IsPro}, {IsUkRegion}", isPro, isUkRegion);
            // Captured now and applied after the rebuild, so the name, the logged-in flag and the
            // visibility are refreshed together with the list; if the profile has no value,
            // UpdateProfile does nothing.
            var profileInfo = _userProfileModel.GetProfileInfo();

            // Collection change notifications must be performed on the UI thread
            AddAnchor(_uiScheduler.Schedule(
                () =>
                {
                    Items.Clear();
                    Items.AddRange(_generalItems);
                    // Exactly one of the three sets is appended: pro in GB, pro elsewhere, or
                    // free. For example, a pro license in region "GB" gives the two general items
                    // plus the three UK items.
                    if (isPro && isUkRegion)
                    {
                        Items.AddRange(_proUkUserItems);
                    }
                    if (isPro && !isUkRegion)
                    {
                        Items.AddRange(_proUserItems);
                    }
                    if (!isPro)
                    {
                        Items.AddRange(_freeUserItems);
                    }
                    UpdateProfile(profileInfo);
                }));
        }

        private void UpdateVisibility()
        {
            // HasFlag with the combined value needs both Settings and Shield to be set; Settings
            // alone leaves the popup hidden.
            IsVisible = _isProfileReady && _titleBarModel.ActionsProperty.Value.HasFlag(TitleBarActions.Settings | TitleBarActions.Shield);
        }

        private void Register()
        {
            // The click is reported to telemetry before the registration flow starts.
            _telemetry.CreateEvent(TelemetryEvent.ButtonClick.GetDescription())
                      .WithProperty(TelemetryProperties.ButtonClick("window_user_register"))
                      .Send();

            _registrationFlow.RegisterUserAsync();
        }

        private bool IsUkRegion()
        {
            // The region code is lowered first, so "GB" and "gb" both match.
            return _regionInfoProvider.CurrentRegion.TwoLetterISORegionName.ToLower() == "gb";
        }

        private bool IsPro()
        {
            var licenseName = _licenseService.GetMainLicense()?.License;
            // No main license, or no license on it, counts as not pro.
            return licenseName?.IsPro() ?? false;
        }

        private bool ShouldUseGetProButton()
        {
            // Contains returns a nullable result, and null counts as not enabled.
            return _productFeatureSet.Contains("UseGetProUpsellButton") ?? false;
        }
    }
}
