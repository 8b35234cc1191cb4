/*
 * Backs the VPN dashboard page. It mirrors the VPN service's connection status, license, region
 * list, latencies, public IP, traffic usage and disconnect countdown into bindable properties, and
 * turns button presses into connect, disconnect, settings and upsell calls. The constructor
 * subscribes to the service events once. Each OnShowView then reads status and license directly
 * and asks the service to refresh regions, selected region, traffic and IP; those answers come
 * back through the event handlers. Handlers share the cached _vpnConnectionStatus, the raw
 * _regionList and the id-keyed _regionsInfoCollection, and post collection and selection changes
 * through UiThreadDispatcher.BeginInvoke. Changing region while connected disconnects first, then
 * reconnects from a thread-pool task once the status handler reports Disconnected.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Common;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIoc;
using DryIocAttributes;
using Prism.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels
{
    [ExportEx]
    public class VpnOverviewViewModel : PrivacyViewModelBase
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<VpnOverviewViewModel>(Component.Plugin_Vpn);

        private readonly IVpnServiceClient _vpnService;

        private readonly IMessageBox _messageBox;
        private readonly IUpsellFlow _upsellFlow;

        private readonly VpnViewModel _vpnViewModel;
        private readonly INavigationService _navigationService;
        private readonly IVpnApp _vpnInfo;
        private readonly IImagePathProvider _imagePathProvider;
        private readonly ITaskRunner _taskRunner;
        private readonly IConditionAwaiter _awaiter;

        /// <summary>
        /// Last status reported by the service, either read in GetConnectionStatus or pushed by
        /// VpnServiceOnStatusChanged. ToggleConnect and the SelectedRegion setter branch on it, and
        /// the reconnect task in ConnectToOtherRegion polls it.
        /// </summary>
        private VpnConnectionStatus _vpnConnectionStatus;

        /// <summary>
        /// RegionInfo objects keyed by region id, rebuilt on every RegionsChanged event.
        /// GetSelectedRegion and latency updates look regions up here, so the selected item is the
        /// same instance that sits in RegionList.
        /// </summary>
        private readonly ConcurrentDictionary<string, RegionInfo> _regionsInfoCollection = new ConcurrentDictionary<string, RegionInfo>();
        /// <summary>
        /// Region id last pushed by the SelectedRegionChanged event. While it is empty,
        /// GetSelectedRegion falls back to the region list's DefaultRegion.
        /// </summary>
        private string _storedSelectedRegion = string.Empty;

        private VpnLicenseType _vpnLicenseType;

        private ulong _trafficUsed = 0;
        private ulong _trafficLimit = 0;
        private TimeSpan _gracePeriod = TimeSpan.Zero;
        private TimeSpan _countdownRemaining = TimeSpan.Zero;

        private bool _isTrafficLimitReached = false;
        private bool _isGracePeriod = false;

        private string _statusTitle;
        private string _statusSubTitle;
        private Views.VpnStatusBarStyle _statusBarStyle;
        private string _statusButtonText;
        private bool _statusButtonEnabled = false;
        private Visibility _loadingVisible = Visibility.Hidden;

        /// <summary>
        /// Raw region payload from the last RegionsChanged event. Its ServersConnectionSettings
        /// supply host, port, protocol and latency when building connection arguments.
        /// </summary>
        private RegionList _regionList;
        public ObservableCollection<RegionInfo> RegionList { get; private set; } = new ObservableCollection<RegionInfo>();
        private RegionInfo _selectedRegion;
        private string _ipAddress;
        private bool _ipAddressLoading = false;

        /// <summary>
        /// The three traffic commands differ only in the button name sent to telemetry. All of them
        /// open the upsell flow with the "traffic_limit" module.
        /// </summary>
        public ICommand GetPrimeVpnTrafficCommand => GetCommand(nameof(GetPrimeVpnTrafficCommand),
                                                                () => TrafficUpgrade("Traffic"));

        public ICommand GetPrimeVpnTrafficGracePeriodCommand => GetCommand(nameof(GetPrimeVpnTrafficGracePeriodCommand),
                                                                            () => TrafficUpgrade("Traffic Grace Period"));

        public ICommand GetPrimeVpnTrafficLimitReachedCommand => GetCommand(nameof(GetPrimeVpnTrafficLimitReachedCommand),
                                                                            () => TrafficUpgrade("Traffic Limit Reached"));

        public ICommand GetPrimeVpnRegionsCommand => GetCommand(nameof(GetPrimeVpnRegionsCommand),
                                                                () =>
                                                                {
                                                                    TelemetryService.VpnUpgradeClick(
                                                                        new TelemetryVpnUpgradeClickArgs
                                                                        {
                                                                            ButtonName = "Regions"
                                                                        });
                                                                    ShowUpsellScreen("country_selection");
                                                                });

        public ICommand BackCommand => GetCommand(nameof(BackCommand),
                                                  () => _navigationService.NavigateTo<PrivacyTilesViewModel>());

        /// <summary>
        /// Sends telemetry, tells the service the GUI was opened from Spotlight, and then starts
        /// the separate VPN app UI. An error box appears only when StartUi reports failure.
        /// </summary>
        public ICommand OpenVpnSettingsCommand => GetCommand(nameof(OpenVpnSettingsCommand), () =>
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "vpn_advanced_settings" });
            _vpnService.GuiOpenedTrigger(new VpnGuiOpenedArgs { TriggerSource = GuiOpenSource.Spotlight });
            if(!_vpnInfo.StartUi(true))
                ViewModel.Container.Resolve<IMessageBox>().ShowError("", "");
        });

        /// <summary>
        /// Whether this connects, disconnects or cancels depends on the cached status at click
        /// time; see ToggleConnect.
        /// </summary>
        public ICommand ConnectionCommand => new DelegateCommand(ToggleConnect);

        private void TrafficUpgrade(string triggerSource)
        {
            TelemetryService.VpnUpgradeClick(
                new TelemetryVpnUpgradeClickArgs
                {
                    ButtonName = triggerSource
                });
            ShowUpsellScreen("traffic_limit");
        }

        private void ShowUpsellScreen(string module)
        {
            _upsellFlow.RunAsync(source: Dalrotia.Spotlight.UI.Common.Url.UrlSource.Ui,
                                 module: module);
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public object BreadCrumbProxyViewModel { get; private set; }
        public string Title => Translation.Translate("VpnTitle");

        public int EllipseSize => 100;
        public int EllipseStrokeThick => 4;

        /// <summary>
        /// Every assignment also refreshes TrafficStrokeArray, because the ring length is derived
        /// from used over limit.
        /// </summary>
        public ulong TrafficUsed
        {
            get { return _trafficUsed; }
            set
            {
                _trafficUsed = value;
                RaisePropertyChanged(nameof(TrafficUsed));
                RaisePropertyChanged(nameof(TrafficStrokeArray));
            }
        }

        /// <summary>
        /// The ring is only re-raised when the limit actually changes. The used value's setter
        /// already re-raises it on every traffic update.
        /// </summary>
        public ulong TrafficLimit
        {
            get { return _trafficLimit; }
            set
            {
                bool limitChanged = _trafficLimit != value;
                _trafficLimit = value;
                RaisePropertyChanged(nameof(TrafficLimit));
                if (limitChanged) { RaisePropertyChanged(nameof(TrafficStrokeArray)); }
            }
        }

        /// <summary>
        /// Fraction used times the ring's length in stroke-thickness units, the unit WPF dash
        /// arrays use. The stroke centreline has diameter 100 − 4 = 96, so the circumference is
        /// π·96 ≈ 301.6, which is ≈ 75.4 thicknesses. For example, 2 GB used of 10 GB gives 0.2 ×
        /// 75.4 ≈ 15.08.
        /// </summary>
        public double TrafficStrokeCalc => Convert.ToDouble(TrafficUsed) / Convert.ToDouble(TrafficLimit) * ((Math.PI * (EllipseSize - EllipseStrokeThick)) / EllipseStrokeThick);

        /// <summary>
        /// The gap of 360 units is longer than the whole ring, so only one dash segment is ever
        /// drawn. The value is formatted with the invariant culture, so the binding always parses
        /// a decimal point.
        /// </summary>
        public string TrafficStrokeArray => FormattableString.Invariant($"{TrafficStrokeCalc} {360}");

        public TimeSpan GracePeriod
        {
            get { return _gracePeriod; }
            set
            {
                _gracePeriod = value;
                RaisePropertyChanged(nameof(GracePeriod));
                RaisePropertyChanged(nameof(CountdownStrokeArray));
            }
        }

        public TimeSpan CountdownRemaining
        {
            get { return _countdownRemaining; }
            set
            {
                _countdownRemaining = value;
                RaisePropertyChanged(nameof(CountdownRemaining));
                RaisePropertyChanged(nameof(CountdownStrokeArray));
            }
        }

        /// <summary>
        /// Same ring geometry as the traffic ring, but the fraction is time left over the whole
        /// grace period. For example, 60 s left of 300 s gives 0.2 × 75.4 ≈ 15.08, so the ring
        /// shrinks as the disconnect countdown runs.
        /// </summary>
        public double CountdownStrokeCalc => CountdownRemaining.TotalSeconds / GracePeriod.TotalSeconds * ((Math.PI * (EllipseSize - EllipseStrokeThick)) / EllipseStrokeThick);

        public string CountdownStrokeArray => FormattableString.Invariant($"{CountdownStrokeCalc} {360}");

        /// <summary>
        /// Both flags feed IsTrafficLimitVisualState, so each setter raises that derived property
        /// as well as its own.
        /// </summary>
        public bool IsTrafficLimitReached
        {
            get { return _isTrafficLimitReached; }
            set
            {
                _isTrafficLimitReached = value;
                RaisePropertyChanged(nameof(IsTrafficLimitReached));
                RaisePropertyChanged(nameof(IsTrafficLimitVisualState));
            }
        }

        public bool IsGracePeriod
        {
            get { return _isGracePeriod; }
            set
            {
                _isGracePeriod = value;
                RaisePropertyChanged(nameof(IsGracePeriod));
                RaisePropertyChanged(nameof(IsTrafficLimitVisualState));
            }
        }

        /// <summary>
        /// The limit-reached look shows only when the limit is hit and no grace countdown is
        /// running. During grace the countdown ring is the relevant state.
        /// </summary>
        public bool IsTrafficLimitVisualState => IsTrafficLimitReached && !IsGracePeriod;

        public string StatusTitle
        {
            get { return _statusTitle; }
            set
            {
                _statusTitle = value;
                RaisePropertyChanged(nameof(StatusTitle));
            }
        }

        public string StatusSubTitle
        {
            get { return _statusSubTitle; }
            set
            {
                _statusSubTitle = value;
                RaisePropertyChanged(nameof(StatusSubTitle));
            }
        }

        /// <summary>
        /// Also raises RegionSelectionEnabled, because that value is computed from the bar style.
        /// </summary>
        public Views.VpnStatusBarStyle StatusBarStyle
        {
            get { return _statusBarStyle; }
            set
            {
                _statusBarStyle = value;
                RaisePropertyChanged(nameof(StatusBarStyle));
                RaisePropertyChanged(nameof(RegionSelectionEnabled));
            }
        }

        public string StatusButtonText
        {
            get { return _statusButtonText; }
            set
            {
                _statusButtonText = value;
                RaisePropertyChanged(nameof(StatusButtonText));
            }
        }

        public bool StatusButtonEnabled
        {
            get { return _statusButtonEnabled; }
            set
            {
                _statusButtonEnabled = value;
                RaisePropertyChanged(nameof(StatusButtonEnabled));
            }
        }

        public Visibility LoadingVisible
        {
            get { return _loadingVisible; }
            set
            {
                _loadingVisible = value;
                RaisePropertyChanged(nameof(LoadingVisible));
            }
        }

        /// <summary>
        /// Region choice is locked while connecting or disconnecting. In those states a new
        /// selection would race the ongoing transition.
        /// </summary>
        public bool RegionSelectionEnabled => StatusBarStyle == Views.VpnStatusBarStyle.Connected ||
                                              StatusBarStyle == Views.VpnStatusBarStyle.Disconnected;

        /// <summary>
        /// Bypasses the SelectedRegion setter, so a selection pushed by the service or restored
        /// after a list refresh never triggers ConnectToOtherRegion.
        /// </summary>
        private void SetSelectedRegionWithoutReconnect(RegionInfo regionInfo)
        {
            _selectedRegion = regionInfo;
            RaisePropertyChanged(nameof(SelectedRegion));
        }

        public RegionInfo SelectedRegion
        {
            get { return _selectedRegion; }
            set
            {
                // A null value is ignored; a list control can send null while its items are
                // cleared and refilled. A reconnect happens only when SetProperty reports a real
                // change and the VPN is currently connected.
                if (value == null) { return; }
                if (SetProperty(ref _selectedRegion,
                                value,
                                nameof(SelectedRegion)))
                {
                    // Connect to new selected region if previously connected
                    if (_vpnConnectionStatus == VpnConnectionStatus.Connected)
                    {
                        ConnectToOtherRegion();
                    }
                }
            }
        }

        public bool IsPro => _vpnLicenseType == VpnLicenseType.Premium;

        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                RaisePropertyChanged(nameof(IpAddress));
            }
        }

        public bool IpAddressLoading
        {
            get { return _ipAddressLoading; }
            set
            {
                _ipAddressLoading = value;
                RaisePropertyChanged(nameof(IpAddressLoading));
            }
        }

        /// <summary>
        /// Upper-cased translated unit label shown next to the countdown number.
        /// </summary>
        public string SecondsTxt => Translation.Translate("TimeUnitSeconds").ToUpper();

        public VpnOverviewViewModel(ITelemetryServiceClient telemetryService,
                                    ITranslator translator,
                                    IVpnServiceClient vpnService,
                                    IMessageBox messageBox,
                                    IUpsellFlow upsellFlow,
                                    VpnViewModel vpnViewModel,
                                    INavigationService navigationService,
                                    IVpnApp vpnInfo,
                                    IProduct product,
                                    ITaskRunner taskRunner,
                                    IConditionAwaiter awaiter,
                                    IImagePathProvider imagePathProvider) : base(telemetryService, translator, product)
        {
            _vpnService = vpnService;

            _messageBox = messageBox;
            _upsellFlow = upsellFlow;
            _vpnViewModel = vpnViewModel;
            _navigationService = navigationService;
            _vpnInfo = vpnInfo;
            _taskRunner = taskRunner;
            _awaiter = awaiter;
            _imagePathProvider = imagePathProvider;

            // Registering Title lets the base class re-raise it after a language switch, so the
            // translated title refreshes.
            LanguageDependentProperties.Add(nameof(Title));
            InitBreadCrumbNavigation();

            // Only logs whether the VPN app is installed and its version; the constructor
            // continues either way.
            if (!_vpnInfo.IsInstalled())
                _logger.Information("Vpn is not installed.");
            else
                _logger.Information("Vpn Version {Version} is installed.", _vpnInfo.GetVersion().ValueOrEmptyString());

            // Subscribed once per instance, here and not in OnShowView, so repeated page visits do
            // not stack handlers.
            SubscribeForVpnEvents();
        }

        /// <summary>
        /// Status and license are read synchronously so the status bar and grace period are correct
        /// before the view renders. The refresh calls only request data; regions, selection,
        /// traffic and IP arrive later through the subscribed events.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            GetConnectionStatus();
            GetLicenseData();
            RefreshVpnData();

            _vpnService.TileOpened();

            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Status texts are translated when the state is applied, so the current state is
        /// re-applied to re-translate them.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            UpdateConnectionState(_vpnConnectionStatus);
        }

        /// <summary>
        /// The first crumb returns to the parent privacy page and is clickable unless the product
        /// uses the ICS main menu style. The second crumb names this page and is never clickable.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _vpnViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
                              {
                                  new BreadCrumbItem
                                  {
                                      CanNavigateTo = Product.MainMenuStyle != Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.ICS,
                                      LocId = "MainMenuPrivacy",
                                      ViewKey = _vpnViewModel?.ParentDefaultViewKey
                                  },
                                  new BreadCrumbItem
                                  {
                                      CanNavigateTo = false,
                                      LocId = "VpnBreadCrumbDashboard"
                                  }
                              };
        }

        /// <summary>
        /// Stores the status first because UpdateConnectionState only renders and does not record
        /// it.
        /// </summary>
        private void GetConnectionStatus()
        {
            _vpnConnectionStatus = _vpnService.GetStatus().Status;
            UpdateConnectionState(_vpnConnectionStatus);
        }

        /// <summary>
        /// The service reports the grace period in seconds. Setting GracePeriod also recomputes the
        /// countdown ring.
        /// </summary>
        private void GetLicenseData()
        {
            VpnLicenseResponse license = _vpnService.GetLicense();
            _vpnLicenseType = license.LicenseType;
            GracePeriod = TimeSpan.FromSeconds(license.GracePeriod);
        }

        private void SubscribeForVpnEvents()
        {
            _vpnService.StatusChanged += VpnServiceOnStatusChanged;
            _vpnService.LicenseChanged += VpnServiceOnLicenseChanged;
            _vpnService.RegionsChanged += VpnServiceOnRegionsChanged;
            _vpnService.LatencyChanged += VpnServiceOnLatencyChanged;
            _vpnService.IpRefreshed += VpnServiceOnIpChanged;
            _vpnService.SelectedRegionChanged += VpnSelectedRegionChanged;
            _vpnService.TrafficChanged += VpnTrafficChanged;
            _vpnService.DisconnectTimerChanged += VpnDisconnectTimerChanged;
        }

        private void RefreshVpnData()
        {
            _vpnService.RefreshRegions();
            _vpnService.RefreshSelectedRegion();
            _vpnService.RefreshTraffic();
            _vpnService.RefreshIp();
        }

        /// <summary>
        /// Looks up raw connection settings for the selected region's id in the last region
        /// payload. A null result covers both "nothing selected yet" and "id not in the list".
        /// </summary>
        private RemoteConnectionSettings GetSelectedRegionSettings()
        {
            // Returns null if SelectedRegion is still null, for example before any region list has
            // arrived, just as for an unknown id.
            if (SelectedRegion == null) { return null; }
            return _regionList?.ServersConnectionSettings?.FirstOrDefault(
                settings => settings.Id.Equals(SelectedRegion.Id));
        }

        /// <summary>
        /// Copies the server fields and tags the request with the "Spotlight" trigger source. A
        /// null settings object yields default, empty arguments.
        /// </summary>
        private static VpnConnectionArgs RemoteConnectionSettingsToConnectionArgs(RemoteConnectionSettings settings)
        {
            if (settings != null)
            {
                return new VpnConnectionArgs
                {
                    Id = settings.Id,
                    Host = settings.Host,
                    Port = settings.Port,
                    Protocol = settings.Protocol,
                    Latency = settings.Latency,
                    TriggerSource = "Spotlight"
                };
            }

            return new VpnConnectionArgs();
        }

        /// <summary>
        /// Maps the single status button onto the current state. Pressing during Connecting shows
        /// Disconnecting immediately, before any status event arrives, and then cancels through a
        /// disconnect. A press in any other state does nothing.
        /// </summary>
        private void ToggleConnect()
        {
            switch (_vpnConnectionStatus)
            {
                case VpnConnectionStatus.Disconnected:
                    ConnectToSelectedRegion();
                    break;

                case VpnConnectionStatus.Connected:
                    DisconnectVpn();
                    break;

                case VpnConnectionStatus.Connecting:
                    UpdateConnectionState(VpnConnectionStatus.Disconnecting);
                    DisconnectVpn();
                    break;
            }
        }

        /// <summary>
        /// Reports the connection target to telemetry before handing the same arguments to the
        /// service.
        /// </summary>
        private void ConnectVpn(VpnConnectionArgs args)
        {
            TelemetryService.VpnConnect(new TelemetryVpnConnectionArgs
                                        {
                                            Host = args.Host,
                                            Id = args.Id,
                                            Latency = args.Latency,
                                            Port = args.Port,
                                            Protocol = args.Protocol
                                        });

            _vpnService.ConnectVpn(args);
        }

        private void DisconnectVpn()
        {
            TelemetryService.VpnDisconnect();

            _vpnService.DisconnectVpn();
        }

        /// <summary>
        /// A missing region entry is treated as a service problem: the dialog's close callback
        /// restarts the VPN service.
        /// </summary>
        private void HandleEmptyRegionList()
        {
            _logger.Error("Region list not available in UI.");
            _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                             Translation.Translate("VpnErrorMessageServiceNotAvailable"),
                             null, OnErrorDialogRestartServiceClosed);
        }

        /// <summary>
        /// Used from the Disconnected state, so no prior disconnect is needed.
        /// </summary>
        private void ConnectToSelectedRegion()
        {
            RemoteConnectionSettings regionSettings = GetSelectedRegionSettings();
            if (regionSettings == null)
            {
                HandleEmptyRegionList();
                return;
            }
            ConnectToRegion(regionSettings);
        }

        private void ConnectToRegion(RemoteConnectionSettings regionSettings)
        {
            VpnConnectionArgs args = RemoteConnectionSettingsToConnectionArgs(regionSettings);
            ConnectVpn(args);
        }

        /// <summary>
        /// The disconnect request is sent before the settings lookup. If no settings are found, the
        /// VPN therefore stays disconnected and the error dialog is shown.
        /// </summary>
        private void ConnectToOtherRegion()
        {
            DisconnectVpn();

            RemoteConnectionSettings regionSettings = GetSelectedRegionSettings();
            if (regionSettings == null)
            {
                HandleEmptyRegionList();
                return;
            }

            // Background task to not block the UI Thread.
            // The disconnect needs to be performed before the new connection can be established.
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                // Polls every 50 ms for up to one minute. _vpnConnectionStatus only changes when
                // VpnServiceOnStatusChanged runs, so a Disconnected event from the service is what
                // releases the wait.
                if (!_awaiter.Await(() => _vpnConnectionStatus == VpnConnectionStatus.Disconnected,
                                    TimeSpan.FromMinutes(1),
                                    TimeSpan.FromMilliseconds(50)))
                {
                    Logger.Error("Exceeded timeout waiting for disconnection");
                    return;
                }

                ConnectToRegion(regionSettings);
            });
        }

        /// <summary>
        /// The service-pushed id takes priority over the list default. For example, with
        /// DefaultRegion "de" and stored "us", the lookup uses "us". It returns null when neither
        /// id is set or the id has no RegionInfo yet.
        /// </summary>
        private RegionInfo GetSelectedRegion()
        {
            string regionId = _regionList?.DefaultRegion;
            if (!string.IsNullOrEmpty(_storedSelectedRegion))
            {
                regionId = _storedSelectedRegion;
            }
            if (!string.IsNullOrEmpty(regionId))
            {
                if (!_regionsInfoCollection.TryGetValue(regionId, out RegionInfo selectedRegion))
                    return null;
                return selectedRegion;
            }
            return null;
        }

        /// <summary>
        /// Only renders the given state and does not update _vpnConnectionStatus; ToggleConnect
        /// relies on this to show Disconnecting ahead of the service. Status values outside these
        /// four cases leave the bar unchanged.
        /// </summary>
        private void UpdateConnectionState(VpnConnectionStatus vpnConnectionStatus)
        {
            switch (vpnConnectionStatus)
            {
                case VpnConnectionStatus.Disconnected:
                    StatusBarStyle = Views.VpnStatusBarStyle.Disconnected;
                    LoadingVisible = Visibility.Hidden;
                    StatusTitle = Translation.Translate("VpnStatusOff");
                    StatusSubTitle = Translation.Translate("VpnConnectionNotSecure");
                    StatusButtonText = Translation.Translate("VpnTurnOn");
                    StatusButtonEnabled = true;
                    break;

                case VpnConnectionStatus.Connecting:
                    StatusBarStyle = Views.VpnStatusBarStyle.Connecting;
                    LoadingVisible = Visibility.Visible;
                    StatusTitle = Translation.Translate("VpnConnecting");
                    StatusSubTitle = string.Empty;
                    StatusButtonText = Translation.Translate("Cancel");
                    StatusButtonEnabled = true;
                    break;

                case VpnConnectionStatus.Connected:
                    StatusBarStyle = Views.VpnStatusBarStyle.Connected;
                    LoadingVisible = Visibility.Hidden;
                    StatusTitle = Translation.Translate("VpnStatusOn");
                    StatusSubTitle = Translation.Translate("VpnConnectionSecure");
                    StatusButtonText = Translation.Translate("VpnTurnOff");
                    StatusButtonEnabled = true;
                    break;

                case VpnConnectionStatus.Disconnecting:
                    StatusBarStyle = Views.VpnStatusBarStyle.Disconnecting;
                    LoadingVisible = Visibility.Visible;
                    StatusTitle = Translation.Translate("VpnDisconnecting");
                    StatusSubTitle = string.Empty;
                    // The button keeps the "turn off" label but is disabled, so a second
                    // disconnect cannot be requested while one is in progress.
                    StatusButtonText = Translation.Translate("VpnTurnOff");
                    StatusButtonEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// A missing timer counts as zero seconds left. The grace flag is on only while time
        /// remains and the VPN is connected.
        /// </summary>
        private void VpnDisconnectTimerChanged(object sender, VpnDisconnectTimerEventArgs e)
        {
            CountdownRemaining = TimeSpan.FromSeconds(e.DisconnectTimer?.RemainingSeconds ?? 0);
            IsGracePeriod = CountdownRemaining.TotalSeconds > 0 && _vpnConnectionStatus == VpnConnectionStatus.Connected;
        }

        /// <summary>
        /// The status field is updated before the error check. When an error is shown, the field is
        /// current but the status bar, IP refresh and grace handling for this event are skipped.
        /// </summary>
        private void VpnServiceOnStatusChanged(object sender, VpnConnectionStatusEventArgs e)
        {
            _vpnConnectionStatus = e.Status;

            if (!ShouldErrorBeIgnored(e.ErrorCode))
            {
                UiThreadDispatcher.BeginInvoke(() => HandleError(e.ErrorCode));
                return;
            }
            // The public IP changes only on a finished connect or disconnect. The loading flag
            // stays set until VpnServiceOnIpChanged delivers the new address.
            if (_vpnConnectionStatus == VpnConnectionStatus.Connected || _vpnConnectionStatus == VpnConnectionStatus.Disconnected)
            {
                IpAddressLoading = true;
                _vpnService.RefreshIp();
            }

            // A disconnect ends any running grace countdown, so the limit-reached visual can take
            // over.
            if (_vpnConnectionStatus == VpnConnectionStatus.Disconnected && IsGracePeriod)
            {
                IsGracePeriod = false;
            }

            UpdateConnectionState(_vpnConnectionStatus);
        }

        /// <summary>
        /// These nine codes cause no dialog and let the normal state update run. Every other code
        /// goes to HandleError instead.
        /// </summary>
        private bool ShouldErrorBeIgnored(VpnErrorCode errorCode)
        {
            switch (errorCode)
            {
                case VpnErrorCode.NoError:
                case VpnErrorCode.UserCancelled:
                case VpnErrorCode.SessionFailed:
                case VpnErrorCode.VpnAppStarted:
                case VpnErrorCode.CloseApp:
                case VpnErrorCode.CloseServer:
                case VpnErrorCode.SessionLimitExceeded:
                case VpnErrorCode.ChainedSSLCertValidationError:
                case VpnErrorCode.SpecialPremiumLogin:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Three codes (connection reset, IP handler failure, missing TAP adapter) open a retry
        /// dialog wired to a reconnect. NotImplemented offers a service restart. Any other code
        /// shows the generic connect-failed message with no follow-up.
        /// </summary>
        private void HandleError(VpnErrorCode errorCode)
        {
            switch (errorCode)
            {
                case VpnErrorCode.HandleProxyTimeout:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageServerUnreachable"),
                                     null, null);
                    break;

                case VpnErrorCode.TcpFatalError:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageNetworkUnavailable"),
                                     null, null);
                    break;

                case VpnErrorCode.ConnectionReset:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorRetryDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageConnectionLost"),
                                     null, OnErrorDialogReconnectClosed);
                    break;

                case VpnErrorCode.IpHandlerFailed:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorRetryDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageConnectFailed"),
                                     null, OnErrorDialogReconnectClosed);
                    break;

                case VpnErrorCode.NoTapAdapter:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorRetryDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageNoTapAdapter"),
                                     null, OnErrorDialogReconnectClosed);
                    break;

                case VpnErrorCode.AdapterCreated:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageNewDriverInstalled"),
                                     null, null);
                    break;

                case VpnErrorCode.NotImplemented:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageServiceNotAvailable"),
                                     null, OnErrorDialogRestartServiceClosed);
                    break;

                default:
                    _messageBox.Show(ViewModel.GetViewModel<VpnErrorDialogViewModel>(),
                                     Translation.Translate("VpnErrorMessageConnectFailed"),
                                     null, null);
                    break;
            }
        }

        /// <summary>
        /// A reconnect happens only when the user picked Try and the VPN has not come back by
        /// itself meanwhile. If the selected region has no settings, nothing happens and no further
        /// dialog is shown.
        /// </summary>
        private void OnErrorDialogReconnectClosed(ModalDialogResultEventArgs obj)
        {
            if (obj.Result == ModalDialogResult.Try && _vpnConnectionStatus != VpnConnectionStatus.Connected)
            {
                RemoteConnectionSettings regionSettings = GetSelectedRegionSettings();
                if (regionSettings != null)
                {
                    VpnConnectionArgs args = RemoteConnectionSettingsToConnectionArgs(regionSettings);
                    ConnectVpn(args);
                }
            }
        }

        /// <summary>
        /// Runs for any dialog result, not only a confirming one.
        /// </summary>
        private void OnErrorDialogRestartServiceClosed(ModalDialogResultEventArgs obj)
        {
            _vpnService.RestartVpnService();
        }

        /// <summary>
        /// The lookup runs on the calling thread; only the property change is posted to the UI
        /// dispatcher. An unknown or unset id leaves the current selection as it is.
        /// </summary>
        private void UpdateUiSelectedRegion()
        {
            RegionInfo region = GetSelectedRegion();
            if (region != null)
            {
                UiThreadDispatcher.BeginInvoke(() => SetSelectedRegionWithoutReconnect(region));
            }
        }

        /// <summary>
        /// Rebuilds the lookup dictionary from scratch for every payload. When ids repeat, TryAdd
        /// keeps the first entry, so each id appears once in the visible list and in the
        /// dictionary.
        /// </summary>
        private void VpnServiceOnRegionsChanged(object sender, VpnRegionsEventArgs e)
        {
            List<RegionInfo> regionList = new List<RegionInfo>();

            _regionsInfoCollection.Clear();
            _regionList = e.Regions;
            _regionList.ServersConnectionSettings.ForEach(settings =>
            {
                RegionInfo region = new RegionInfo(_imagePathProvider, settings);

                if (_regionsInfoCollection.TryAdd(settings.Id, region))
                {
                    regionList.Add(region);
                }
            });

            RefreshUiRegions(regionList);
        }

        /// <summary>
        /// The selection is resolved before dispatching, against the freshly rebuilt dictionary. It
        /// is therefore the same instance placed in RegionList, which lets the list control match
        /// it after the clear and refill.
        /// </summary>
        private void RefreshUiRegions(List<RegionInfo> regionList)
        {
            RegionInfo currentSelectedRegion = GetSelectedRegion();
            UiThreadDispatcher.BeginInvoke(() =>
            {
                RegionList.Clear();
                regionList.ForEach(region => { RegionList.Add(region); });

                if (currentSelectedRegion != null)
                {
                    SetSelectedRegionWithoutReconnect(currentSelectedRegion);
                }
            });
        }

        /// <summary>
        /// IsPro is computed from the stored license type, so it has to be raised by hand once the
        /// field changes.
        /// </summary>
        private void VpnServiceOnLicenseChanged(object sender, VpnLicenseEventArgs e)
        {
            _vpnLicenseType = e.LicenseType;
            GracePeriod = TimeSpan.FromSeconds(e.GracePeriod);

            RaisePropertyChanged(nameof(IsPro));
        }

        /// <summary>
        /// Latency is written to both the displayed RegionInfo and the raw settings, so later
        /// connection arguments and telemetry carry the updated value.
        /// </summary>
        private void VpnServiceOnLatencyChanged(object sender, VpnLatencyEventArgs e)
        {
            UpdateUiRegionInfo(e);
            UpdateRegionSettings(e);
        }

        /// <summary>
        /// Updates the item in place. Raising RegionList re-notifies the binding without reordering
        /// or replacing the collection.
        /// </summary>
        private void UpdateUiRegionInfo(VpnLatencyEventArgs e)
        {
            string key = e.LatencyData.Id;
            if (!_regionsInfoCollection.ContainsKey(key) || _regionsInfoCollection[key] == null)
                return;

            // no sorting here to avoid changing the item position in the item list
            _regionsInfoCollection[key].Latency = e.LatencyData.Latency;
            RaisePropertyChanged(nameof(RegionList));
        }

        private void UpdateRegionSettings(VpnLatencyEventArgs e)
        {
            var region = _regionList?.ServersConnectionSettings?.FirstOrDefault(r => r.Id == e.LatencyData.Id);

            if (region != null)
            {
                region.Latency = e.LatencyData.Latency;
            }
        }

        /// <summary>
        /// Ends the loading indicator started in VpnServiceOnStatusChanged.
        /// </summary>
        private void VpnServiceOnIpChanged(object sender, VpnIpEventArgs e)
        {
            IpAddress = e.IpData.Ip;
            IpAddressLoading = false;
        }

        /// <summary>
        /// The stored id persists, so later region list refreshes reselect it ahead of the list
        /// default.
        /// </summary>
        private void VpnSelectedRegionChanged(object sender, VpnSelectedRegionEventArgs e)
        {
            _storedSelectedRegion = e.Id;
            UpdateUiSelectedRegion();
        }

        private void VpnTrafficChanged(object sender, VpnTrafficEventArgs e)
        {
            UpdateTrafficData(e.TrafficData);
            CheckForTrafficLimit();
        }

        private void UpdateTrafficData(TrafficData trafficData)
        {
            // Used is set before limit. Each setter raises the ring update, so a changed limit
            // produces a second recalculation with both values current.
            TrafficUsed = trafficData.UsedTraffic;
            TrafficLimit = trafficData.TrafficLimit;
        }

        private void CheckForTrafficLimit()
        {
            // Empty traffic limit indicates that the traffic limit feature is disabled
            if (TrafficLimit > 0 && TrafficUsed >= TrafficLimit)
            {
                HandleTrafficLimitReached();
            }
            else
            {
                ResetTrafficLimitReached();
            }
        }

        /// <summary>
        /// Acts only on the transition into the reached state, so repeated traffic events do not
        /// raise repeated notifications. The telemetry event fires only if a grace countdown is
        /// already running at that moment.
        /// </summary>
        private void HandleTrafficLimitReached()
        {
            if (!IsTrafficLimitReached)
            {
                IsTrafficLimitReached = true;

                if (IsGracePeriod)
                {
                    TelemetryService.VpnTrafficLimitReached(new TelemetryVpnTrafficEventArgs
                    {
                        UsedTraffic = TrafficUsed,
                        TrafficLimit = TrafficLimit
                    });
                }
            }
        }

        /// <summary>
        /// Clearing also drops the limit-reached visual, for example after the limit is raised or
        /// usage is reset.
        /// </summary>
        private void ResetTrafficLimitReached()
        {
            IsTrafficLimitReached = false;
        }
    }
}
