/*
 * Backs the page shown while the crypto component is being removed, the page
 * CryptoDashboardViewModel switches to when a status reply is flagged as removing. It shows the
 * remaining wallet balance in crypto and local money and offers links to the wallet and to an
 * information page. A status is requested when the view is shown, when the language changes while
 * shown, and when the service initializes; there is no polling timer. The balance line stays
 * hidden until the first status reply arrives while the view is shown.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.Crypto.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.ViewModels
{
    [Export]
    public sealed class CryptoRemovingViewModel : PerformanceViewModelBase
    {
        private readonly ICryptoMinerServiceClient _cryptoService;
        private readonly string _cryptoCurrency;
        private readonly string _moneyCurrency;
        private readonly CultureInfo _currentCulture;
        private readonly IDashboardUrlService _urlService;
        private readonly IProductUrlManager _productUrlManager;

        /// <summary>
        /// Set by ServiceInitialized or by a successful IsEnabled answer in LoadCurrentStatus;
        /// never reset.
        /// </summary>
        private bool _isInitialized;
        private double _moneyBalanceValue;
        private double _cryptoBalanceValue;
        private bool _isShown;
        /// <summary>
        /// False until the first status reply received while shown, and never set back to false, so
        /// later reloads keep the last balance visible.
        /// </summary>
        private bool _isWalletBalanceTextVisible;

        public CryptoRemovingViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver, IProduct product,
                                       ICryptoMinerServiceClientFactory cryptoServiceFactory, IRegionInfoProvider regionInfoProvider, IDashboardUrlService urlService, IProductUrlManager productUrlManager)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _urlService = urlService;
            _productUrlManager = productUrlManager;
            _cryptoService = cryptoServiceFactory.GetService;
            _cryptoCurrency = "ETH";
            _currentCulture = regionInfoProvider.RegionCulture;
            _moneyCurrency = new RegionInfo(_currentCulture.LCID).ISOCurrencySymbol;

            // This handler stays attached for the object's lifetime. A status requested here while
            // the view is hidden is not applied, because OnStatusResponse is attached only while
            // shown.
            _cryptoService.ServiceInitialized += (sender, args) =>
                                                 {
                                                     _isInitialized = true;
                                                     LoadCurrentStatus();
                                                     UpdateUiStatus();
                                                 };
        }

        /// <summary>
        /// Translated template filled with the money balance first and the crypto balance second;
        /// it is re-read whenever UpdateUiStatus notifies it.
        /// </summary>
        public string WalletBalanceText => string.Format(Translation.Translate("CryptoYourTotalBalance"), MoneyBalance, CryptoBalance);

        public bool IsWalletBalanceTextVisible
        {
            get => _isWalletBalanceTextVisible;

            set => SetProperty(ref _isWalletBalanceTextVisible, value);
        }

        public override void OnShowView(object previousViewModel)
        {
            _isShown = true;
            // The handler is attached before LoadCurrentStatus so the reply to its status request
            // is received.
            _cryptoService.StatusResponse += OnStatusResponse;
            LoadCurrentStatus();
            UpdateUiStatus();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            _isShown = false;
            _cryptoService.StatusResponse -= OnStatusResponse;
            base.OnStartHidingView(newViewModel);
        }

        public ICommand OpenWalletCommand => GetCommand("OpenWalletCommand", async () =>
                                                                             {
                                                                                 TelemetryService.ButtonClick(
                                                                                     new TelemetryButtonClickArgs
                                                                                     {
                                                                                         ButtonName = "crypto_removing_open_wallet"
                                                                                     });

                                                                                 var uri = await _urlService.GetDashboardUrlAsync("/dashboard/crypto/tabs/wallet");
                                                                                 uri.MatchSome(url => { _productUrlManager.OpenCustom(url); });
                                                                             });

        /// <summary>
        /// Opens a fixed information page through the product URL manager, without the dashboard
        /// URL lookup that OpenWalletCommand uses.
        /// </summary>
        public ICommand OpenLinkCommand => GetCommand("OpenLinkCommand",
                                                      () =>
                                                      {
                                                          TelemetryService.ButtonClick(
                                                              new TelemetryButtonClickArgs
                                                              {
                                                                  ButtonName = "crypto_removing_open_info"
                                                              });
                                                          _productUrlManager.OpenCryptEthereum2Info();
                                                      });

        protected override void OnLanguageChanged()
        {
            // A shown page reloads the balance so the translated template is filled again; a
            // hidden page refreshes on its next OnShowView.
            if (_isShown)
            {
                LoadCurrentStatus();
                UpdateUiStatus();
            }

            base.OnLanguageChanged();
        }

        private string MoneyBalance => CurrencyFormatter.MoneyFormat(_moneyBalanceValue, _currentCulture);

        private string CryptoBalance => CurrencyFormatter.CryptoFormat(_cryptoBalanceValue);

        /// <summary>
        /// Notifies only WalletBalanceText; IsWalletBalanceTextVisible raises its own notification
        /// through its setter.
        /// </summary>
        private void UpdateUiStatus() => RaisePropertyChanged(nameof(WalletBalanceText));

        /// <summary>
        /// Unlike the dashboard, this takes only the balance and ignores state and IsRemoving.
        /// Example: a balance of 2 at an exchange rate of 1500 gives a money balance of 3000.
        /// </summary>
        private void OnStatusResponse(object sender, CryptoGetStatusResponseArgs args)
        {
            _moneyBalanceValue = args.Balance * args.ExchangeRate;
            _cryptoBalanceValue = args.Balance;
            IsWalletBalanceTextVisible = true;

            UpdateUiStatus();
        }

        /// <summary>
        /// The enabled flag is used here only as an initialization check and is not shown. No
        /// status is requested until the service is initialized.
        /// </summary>
        private void LoadCurrentStatus()
        {
            var isEnabledResult = _cryptoService.IsEnabled();

            // The assignment inside the condition records a Successful IsEnabled answer as
            // initialization, so later calls skip the check.
            if (!_isInitialized && !(_isInitialized = isEnabledResult.Response == EResponse.Successful))
            {
                // _cryptoService must be initialized in order to get miner status.
                return;
            }

            _cryptoService.GetStatus(new CryptoGetStatusArgs
                                     {
                                         CryptoCurrency = _cryptoCurrency,
                                         MoneyCurrency = _moneyCurrency
                                     });
        }
    }
}
