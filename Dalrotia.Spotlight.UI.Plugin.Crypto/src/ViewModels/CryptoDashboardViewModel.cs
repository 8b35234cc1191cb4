/*
 * Drives the crypto mining dashboard page. It shows whether the miner is enabled and mining, the
 * wallet balance in crypto and in local money, and three stat tiles, and it lets the user turn the
 * miner on or off. While the view is shown, it listens to the miner client's StateChanged and
 * StatusResponse events and polls every 30 seconds. Each refresh goes through LoadCurrentStatus,
 * which reads the enabled flag and requests a status, and then UpdateUiStatus, which raises change
 * notifications for every bound property and re-enables the status button. Turning off goes
 * through TurnOffMinerViewModel so a mode is picked first. A status reply flagged as removing
 * hands navigation to CryptoRemovingViewModel.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.Crypto.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.ViewModels
{
    [Export]
    public class CryptoDashboardViewModel : PerformanceViewModelBase
    {
        /// <summary>
        /// Miner client taken from the factory's GetService in the constructor;
        /// CryptoRemovingViewModel obtains its client the same way.
        /// </summary>
        private readonly ICryptoMinerServiceClient _cryptoService;
        /// <summary>
        /// Polling timer, started with a 30-second period in OnShowView and stopped in
        /// OnStartHidingView.
        /// </summary>
        private readonly IPeriodicTimer _refreshTimer;
        private readonly IDashboardUrlService _urlService;
        private readonly IProductUrlManager _productUrlManager;
        private readonly IImagePathProvider _imagePathProvider;
        /// <summary>
        /// Shows the turn-off mode choice; its OnClosed event delivers the chosen mode, or null, to
        /// DoAfterSelectMode.
        /// </summary>
        private readonly TurnOffMinerViewModel _reenableTimer;
        /// <summary>
        /// Holds the earnings estimate; it is updated from each status reply and its ToString fills
        /// the first stat tile.
        /// </summary>
        private readonly EarningPotential _earningPotential;
        private readonly CryptoViewModel _cryptoViewModel;
        /// <summary>
        /// Crypto code sent with every GetStatus request; fixed in the constructor.
        /// </summary>
        private readonly string _cryptoCurrency;
        /// <summary>
        /// ISO currency code of the region culture (an en-US culture gives "USD"), sent alongside
        /// the crypto code in every GetStatus request.
        /// </summary>
        private readonly string _moneyCurrency;
        private readonly CultureInfo _currentCulture;

        /// <summary>
        /// Becomes true once the service raises ServiceInitialized or IsEnabled answers Successful,
        /// and is never reset; until then LoadCurrentStatus stops after its first call and the
        /// status button stays disabled.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Backs the status button's CanExecute. It is cleared right after a turn-on or turn-off
        /// request and set back to _isInitialized on the next UpdateUiStatus, so repeated clicks
        /// are blocked until the next refresh.
        /// </summary>
        private bool _canExecuteStatusButton;
        /// <summary>
        /// Crypto balance multiplied by the reply's exchange rate; shown through MoneyBalance.
        /// </summary>
        private double _moneyBalanceValue;
        private double _cryptoBalanceValue;
        /// <summary>
        /// Once a hash rate of at least 0.000001 is seen, this stays true for the life of the
        /// object, so the "calculating" text can only appear before the first nonzero rate.
        /// </summary>
        private bool _hashRateCalculated;
        /// <summary>
        /// True between OnShowView and OnStartHidingView; OnLanguageChanged refreshes only while it
        /// is set.
        /// </summary>
        private bool _isShown;

        public ICommand StatusButtonCommand => GetCommand("StatusButtonCommand",
                                                          () =>
                                                          {
                                                              // The button toggles: when IsEnabled is false, this
                                                              // click turns the miner on.
                                                              var turnOn = !IsEnabled;
                                                              TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                                                                                           {
                                                                                               ButtonName =
                                                                                                   turnOn
                                                                                                       ? "crypto_turn_on"
                                                                                                       : "crypto_turn_off"
                                                                                           });

                                                              // Turning off is not sent directly. The mode dialog
                                                              // opens, and DoAfterSelectMode sends the request
                                                              // once it closes. The handler is added on each click
                                                              // and removed by DoAfterSelectMode itself.
                                                              if (!turnOn)
                                                              {
                                                                  _reenableTimer.OnClosed += DoAfterSelectMode;
                                                                  _reenableTimer.SelectMode();
                                                                  return;
                                                              }

                                                              _cryptoService.TurnOnOff(new CryptoMinerTurnOnOffArgs { On = true });
                                                              // The button stays disabled until UpdateUiStatus
                                                              // runs again (on a state change, status reply or
                                                              // timer tick), which blocks duplicate requests while
                                                              // the miner switches.
                                                              _canExecuteStatusButton = false;
                                                              StatusButtonCommand.UpdateCommand();
                                                          },
                                                          () =>
                                                          {
                                                              return _canExecuteStatusButton;
                                                          });

        public ICommand OpenWalletCommand => GetCommand("OpenWalletCommand", async () =>
                                                                             {
                                                                                 TelemetryService.ButtonClick(
                                                                                     new TelemetryButtonClickArgs
                                                                                     {
                                                                                         ButtonName = "crypto_open_wallet"
                                                                                     });

                                                                                 // MatchSome runs only when the URL service produced
                                                                                 // a URL; when it did not, the click does nothing
                                                                                 // beyond the telemetry event.
                                                                                 var uri = await _urlService.GetDashboardUrlAsync("/dashboard/crypto/tabs/wallet");
                                                                                 uri.MatchSome(url => { _productUrlManager.OpenCustom(url); });
                                                                             });

        public ICommand HowItWorksCommand => GetCommand("HowItWorksCommand", async () =>
                                                                             {
                                                                                 TelemetryService.ButtonClick(
                                                                                     new TelemetryButtonClickArgs
                                                                                     {
                                                                                         ButtonName = "crypto_how_it_works"
                                                                                     });

                                                                                 var uri = await _urlService.GetDashboardUrlAsync("/dashboard/crypto/tabs/faq");
                                                                                 uri.MatchSome(url => { _productUrlManager.OpenCustom(url); });
                                                                             });

        /// <summary>
        /// Built once in the constructor, unlike the GetCommand-based commands; it dispatches the
        /// shared ShowFeedbackCommand with the General source passed as a string.
        /// </summary>
        public ICommand FeedbackCommand { get; }

        public CryptoDashboardViewModel(ITelemetryServiceClient telemetryService,
                                        ITranslationManager translationManager,
                                        IViewResolver viewResolver,
                                        IProduct product,
                                        ICryptoMinerServiceClientFactory cryptoServiceFactory,
                                        IPeriodicTimer timer,
                                        IDashboardUrlService dashboardUrlService,
                                        IProductUrlManager productUrlManager,
                                        IRegionInfoProvider regionInfoProvider,
                                        IImagePathProvider imagePathProvider,
                                        IAppCommandsDispatcher appCommandsDispatcher,
                                        CryptoViewModel cryptoViewModel,
                                        TurnOffMinerViewModel turnOffMiner)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _cryptoService = cryptoServiceFactory.GetService;

            _refreshTimer = timer;
            _urlService = dashboardUrlService;
            _productUrlManager = productUrlManager;
            _imagePathProvider = imagePathProvider;
            _cryptoViewModel = cryptoViewModel;

            _cryptoCurrency = "ETH";
            // Built from the translation and region info, so its text follows the current language
            // and region.
            _earningPotential = new EarningPotential(Translation, regionInfoProvider);
            _currentCulture = regionInfoProvider.RegionCulture;
            _moneyCurrency = new RegionInfo(_currentCulture.LCID).ISOCurrencySymbol;

            FeedbackCommand = new DelegateCommand(() =>
                              {
                                  appCommandsDispatcher.DispatchAsync("ShowFeedbackCommand", FeedbackSource.General.ToString());
                              });

            _reenableTimer = turnOffMiner;
            // Subscribed once here for the object's lifetime; OnShowView and OnStartHidingView
            // only start and stop the timer.
            _refreshTimer.Elapsed += OnTimerElapsed;

            // This handler stays attached even while the view is hidden. When the service finishes
            // initializing, the status is loaded and the UI refreshed. While hidden, the
            // StatusResponse handler is detached, so the reply to that request is not applied
            // here.
            _cryptoService.ServiceInitialized += (sender, args) =>
                                                 {
                                                     _isInitialized = true;
                                                     LoadCurrentStatus();
                                                     UpdateUiStatus();
                                                 };
            // StatsItems must exist before any status reply arrives, because OnStatusResponse
            // writes its entries by index.
            InitializeStatsList();
        }

        /// <summary>
        /// Exactly three entries in fixed order: earnings, hash rate, GPU. OnStatusResponse writes
        /// indexes 0, 1 and 2, so reordering or inserting items changes which tile receives which
        /// value.
        /// </summary>
        public List<StatsItem> StatsItems { get; private set; }

        public bool IsEnabled
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool IsMining
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Three states: disabled whenever IsEnabled is false, whatever IsMining says; otherwise
        /// enabled or paused according to IsMining. This derived text has no setter and is re-read
        /// when UpdateUiStatus raises all properties.
        /// </summary>
        public string StatusTitle
        {
            get
            {
                var text = "CryptoIsDisabledStatusTitle";
                if (IsEnabled)
                {
                    text = IsMining ? "CryptoIsEnabledStatusTitle" : "CryptoIsPausedStatusTitle";
                }

                return Translation.Translate(text);
            }
        }

        public string StatusSubTitle
        {
            get
            {
                var afterText = string.Empty;

                if (IsEnabled)
                {
                    afterText = IsMining ? "CryptoIsEnabledStatusSubtitle" : "CryptoIsPausedStatusSubtitle";
                }

                // there should be no actual text
                if (!IsEnabled)
                {
                    return string.Empty;
                }

                return Translation.Translate(afterText);
            }
        }

        public string StatusButtonText => Translation.Translate(IsEnabled ? "CryptoDisableButtonText" : "CryptoEnableButtonText");

        /// <summary>
        /// Uses the same three-state choice as StatusTitle, mapped to an image id and resolved by
        /// the image path provider.
        /// </summary>
        public object BannerCustomImage
        {
            get
            {
                var id = "imgMiningOff";

                if (IsEnabled)
                {
                    id = IsMining ? "imgMiningOn" : "imgMiningPaused";
                }

                return _imagePathProvider.GetImagePath(id);
            }
        }

        /// <summary>
        /// Picks an application-wide style: secondary when enabled, primary when disabled. It
        /// yields null when there is no current Application or the resource is not a Style.
        /// </summary>
        public object BannerButtonStyle => Application.Current?.Resources[IsEnabled ? "SecondaryButton" : "PrimaryButton"] as Style;

        /// <summary>
        /// Formatted with the region culture rather than the thread culture.
        /// </summary>
        public string MoneyBalance => CurrencyFormatter.MoneyFormat(_moneyBalanceValue, _currentCulture);

        public string CryptoBalance => CurrencyFormatter.CryptoFormat(_cryptoBalanceValue);

        /// <summary>
        /// One-shot handler: it unsubscribes first, so each StatusButtonCommand click handles
        /// exactly one dialog close. A null mode means the dialog closed without a choice, and
        /// nothing is sent to the miner.
        /// </summary>
        private void DoAfterSelectMode(TurnOffMode? mode)
        {
            _reenableTimer.OnClosed -= DoAfterSelectMode;

            if (!mode.HasValue)
            {
                return;
            }

            _cryptoService.TurnOnOff(new CryptoMinerTurnOnOffArgs { On = false, Mode = mode.Value });
            // As with turn-on, the button is disabled until the next refresh re-enables it.
            _canExecuteStatusButton = false;
            StatusButtonCommand.UpdateCommand();
        }

        private void InitializeStatsList()
        {
            StatsItems = new List<StatsItem>
                         {
                             new StatsItem
                             {
                                 Icon = _imagePathProvider.GetImagePath("imgPayout"),
                                 TitleLocId = "CryptoEarningPotentialTitle",
                                 TooltipLocId = "CryptoEarningPotentialTooltip",
                                 IsInfoIconVisible = true
                             },
                             new StatsItem
                             {
                                 Icon = _imagePathProvider.GetImagePath("imgHashRate"),
                                 TitleLocId = "CryptoHashRateTitle",
                                 TooltipLocId = "CryptoHashRateTooltip",
                                 IsInfoIconVisible = true
                             },
                             new StatsItem
                             {
                                 Icon = _imagePathProvider.GetImagePath("imgGpuIcon"),
                                 TitleLocId = "CryptoGPUTitle",
                                 IsInfoIconVisible = false
                             }
                         };
        }

        /// <summary>
        /// Asks the service whether the miner is enabled, then requests a status. GetStatus's
        /// return value is not used; the tiles and balances change only through the StatusResponse
        /// event.
        /// </summary>
        private void LoadCurrentStatus()
        {
            var isEnabledResult = _cryptoService.IsEnabled();

            // The assignment inside the condition marks the object initialized as soon as
            // IsEnabled answers Successful, even if ServiceInitialized never fired. Once
            // _isInitialized is true, the response code is no longer checked here.
            if (!_isInitialized && !(_isInitialized = isEnabledResult.Response == EResponse.Successful))
            {
                // _cryptoService must be initialized in order to get miner status.
                return;
            }

            IsEnabled = isEnabledResult.Data;

            _cryptoService.GetStatus(new CryptoGetStatusArgs
                                     {
                                         CryptoCurrency = _cryptoCurrency,
                                         MoneyCurrency = _moneyCurrency
                                     });
        }

        /// <summary>
        /// Raises change notifications for all properties so every derived text, image and style is
        /// re-read. It then allows the status button only if the service is initialized.
        /// </summary>
        private void UpdateUiStatus()
        {
            RaiseAllPropertiesChanged();

            _canExecuteStatusButton = _isInitialized;
            StatusButtonCommand?.UpdateCommand();
        }

        /// <summary>
        /// Worked example while mining: 24,500,000 becomes "24.5" in the translated template, with
        /// the thread culture's decimal separator. A mining miner shows the "calculating" text
        /// until the first rate of at least 0.000001. When not mining, the template is filled with
        /// 0 whatever the rate.
        /// </summary>
        private string GetHashRateString(double hashRate)
        {
            if (IsMining && !_hashRateCalculated)
            {
                if (hashRate < 0.000001)
                {
                    return Translation.Translate("CryptoHashRateCalculating");
                }

                _hashRateCalculated = true;
            }

            return IsMining
                       ? string.Format(Translation.Translate("CryptoHashRateTemplate"), (hashRate / 1000000).ToString("F1"))
                       : string.Format(Translation.Translate("CryptoHashRateTemplate"), 0);
        }

        /// <summary>
        /// Handlers are attached before LoadCurrentStatus so the status reply it triggers is
        /// caught; the UI refresh follows, and then polling starts every 30 seconds.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _isShown = true;
            _cryptoService.StateChanged += OnStateChanged;
            _cryptoService.StatusResponse += OnStatusResponse;
            LoadCurrentStatus();
            UpdateUiStatus();
            _refreshTimer.Start(TimeSpan.FromSeconds(30));
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Reverses OnShowView: it stops polling and detaches both service handlers, so a hidden
        /// page receives no state or status updates.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            _isShown = false;
            _refreshTimer.Stop();
            _cryptoService.StateChanged -= OnStateChanged;
            _cryptoService.StatusResponse -= OnStatusResponse;
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Translated texts change with the language, so a shown page reloads and re-raises all
        /// properties; a hidden page refreshes on its next OnShowView.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            if (_isShown)
            {
                LoadCurrentStatus();
                UpdateUiStatus();
            }

            base.OnLanguageChanged();
        }

        private void OnStateChanged(object sender, CryptoMinerStateChangedArgs e)
        {
            // Any state other than Disabled counts as enabled, and only Mining counts as mining,
            // so every other state shows as paused.
            IsEnabled = e.State != CryptoMiningState.Disabled;
            IsMining = (e.State == CryptoMiningState.Mining);
            LoadCurrentStatus();
            UpdateUiStatus();
        }

        /// <summary>
        /// Applies one status reply to the tiles and balances. A reply with IsRemoving set instead
        /// turns the miner off if it is not already disabled and switches the parent page to the
        /// removing screen, leaving the dashboard's values unchanged.
        /// </summary>
        private void OnStatusResponse(object sender, CryptoGetStatusResponseArgs args)
        {
            if (args.IsRemoving)
            {
                if (args.State != CryptoMiningState.Disabled)
                {
                    _cryptoService.TurnOnOff(new CryptoMinerTurnOnOffArgs { Mode = TurnOffMode.InProgressBlock }); // to turn-off miner
                }
                _cryptoViewModel.SetActivePage<CryptoRemovingViewModel>();
                return;
            }

            IsMining = (args.State == CryptoMiningState.Mining);

            // Marked before GetHashRateString runs, so the first nonzero rate is shown at once
            // instead of the "calculating" text.
            if (!_hashRateCalculated && args.HashRate > 0.000001)
            {
                _hashRateCalculated = true;
            }

            _earningPotential.Update(args.HashRate, args.HashValue, args.ExchangeRate);
            StatsItems[0].Value = _earningPotential.ToString(); // Estimated earnings
            StatsItems[1].Value = GetHashRateString(args.HashRate); // HashRate
            StatsItems[2].Value = "<BOLD>" + args.GpuName + "</BOLD>"; // GPU name

            // Example: a balance of 0.5 at an exchange rate of 2000 gives a money balance of 1000
            // in _moneyCurrency.
            _moneyBalanceValue = args.Balance * args.ExchangeRate;
            _cryptoBalanceValue = args.Balance;
            UpdateUiStatus();
        }

        /// <summary>
        /// Each tick runs the same reload and refresh as a state change.
        /// </summary>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            LoadCurrentStatus();
            UpdateUiStatus();
        }
    }
}
