/*
 * Drives the dashboard banner that shows a bridge message in a web host. The constructor waits for
 * the first message model, and SetupAsync and ShowContentAsync await its arrival before wiring the
 * bridge and navigating. The banner is visible only while the page has rendered and no overlay is
 * shown. It stays hidden once the page asks to close the alert, and once a model exists that close
 * is also reported to telemetry.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Content;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
    internal sealed class BannerViewModel :
        DisposableViewModel,
        IMessageContentHost
    {
        /// <summary>
        /// Runs in the page on each licence change; the try/catch keeps a missing or failing
        /// updateLicense from failing the call and logs to the browser console instead.
        /// </summary>
        private const string SafeUpdateLicenseScript = "try{globalThis.updateLicense();}catch(ex){console.log(\"failed to update license\", ex);}";

        private static readonly ILogger Logger = LoggerFactory.GetLogger<BannerViewModel>();
        private readonly INcpTelemetryServiceClient _telemetryService;
        private readonly INcpCloseReasonConverter _closeReasonConverter;
        private readonly ILicenseServiceClient _licenseService;

        private readonly Dalrotia.Spotlight.Core.Reactive.IUpdateableReactiveProperty<bool> _isRendered = ReactiveProperty.CreateUpdateable(false);
        /// <summary>
        /// Completed once the first model is stored; because the error path only logs, awaiting it
        /// waits indefinitely if the provider fails or never emits.
        /// </summary>
        private readonly TaskCompletionSource<Unit> _initialization = new TaskCompletionSource<Unit>();

        private bool _isVisible;
        private bool _isClosed;
        private IMessageModel _model;

        public BannerViewModel(
            IMainContent mainContent,
            IBannerMessageProvider messageProvider,
            INcpAlertApiHandler alertApiHandler,
            INcpTelemetryServiceClient telemetryService,
            INcpCloseReasonConverter closeReasonConverter,
            ILicenseServiceClient licenseService)
        {
            _telemetryService = telemetryService;
            _closeReasonConverter = closeReasonConverter;
            _licenseService = licenseService;

            Logger.Information("Creating Banner");

            AddAnchor(
                messageProvider.GetMessage()
                    .Take(1)
                    .Subscribe(
                        x =>
                        {
                            _model = x;
                            // Take(1) means this runs at most once, which SetResult requires.
                            _initialization.SetResult(Unit.Default);
                        },
                        ex => Logger.Error("Error on banner model retrieval: {Error}", ex)));

            // Example: no overlay and rendered gives true, and opening the overlay then gives
            // false; DistinctUntilChanged drops repeats, so IsVisible is set only on a change.
            AddAnchor(
                mainContent.IsOverlayShown.CombineLatest(_isRendered, (overlay, rendered) => !overlay && rendered)
                    .DistinctUntilChanged()
                    .Subscribe(x => IsVisible = x));

            AddAnchor(_isRendered);

            alertApiHandler.CloseAlertInvoked += OnClosing;
            AddAnchor(Disposable.Create(() => alertApiHandler.CloseAlertInvoked -= OnClosing));

            Logger.Information("Banner Created");
        }

        public bool IsVisible
        {
            // _isClosed is never reset, so a closed banner stays hidden whatever the overlay and
            // render state.
            get => _isVisible && !_isClosed;
            private set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Gives the page the message's native bridge, under the name NCP, and its bridge script,
        /// once the message has arrived.
        /// </summary>
        public async Task SetupAsync(IWebHost host)
        {
            await _initialization.Task;
            await host.AddNativeBridgeAsync(_model.Bridge, _model.BridgeScript);
        }

        public async Task ShowContentAsync(IWebHost host)
        {
            if (_isClosed)
            {
                return;
            }

            await _initialization.Task;
            // Keeps the banner hidden until this navigation completes.
            _isRendered.Update(false);

            // Both the removal and the handler are in place before navigation starts, so a
            // completion cannot be missed.
            AddAnchor(Disposable.Create(() => host.NavigationCompleted -= OnNavigationCompleted));
            host.NavigationCompleted += OnNavigationCompleted;
            host.InterceptRequests(_model.Content);

            // Switch stops observing an earlier script run once a newer licence change arrives.
            AddAnchor(
                _licenseService.LicenseChangedFeed
                    .Select(
                        _ => host.ExecuteScriptAsync(SafeUpdateLicenseScript).ToObservable())
                    .Switch()
                    .Subscribe());

            // Tells the page which message it shows and that it sits in the dashboard banner
            // context.
            var script = NcpEvaluatorSupport.CreateSetMessageIdScript(
                _model.MessageId.Id,
                NcpEvaluatorSupport.ContextDashboardBanner);

            await host.ShowContentAsync(KnownUris.DalrotiaMessageUri, script);

            async void OnNavigationCompleted(object s, EventArgs e)
            {
                // An exception leaving an async void method is rethrown on the synchronization
                // context, so every exception is caught and logged here.
                try
                {
                    // Detaching first makes rendering and telemetry happen once per
                    // ShowContentAsync call.
                    host.NavigationCompleted -= OnNavigationCompleted;
                    _isRendered.Update(true);
                    host.RefreshDisplay();

                    // When the page reports the shown event through the product API, the native
                    // report is skipped, so the event is counted once.
                    if (!await host.SendsTelemetryViaMessageShownProductApi())
                    {
                        _telemetryService.MessageShown(
                            new NcpMessageShownArgs
                            {
                                MtsMessageId = _model.MessageId.Id,
                                DisplayContext = Oxygen.Ncp.DisplayContext.DashboardBanner
                            });
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Exception occurred when handling navigation completed");
                }
            }
        }

        private void OnClosing(
            object sender,
            CloseAlertEventArgs e)
        {
            _isClosed = true;
            // Raised by hand because _isClosed feeds IsVisible without going through SetProperty.
            RaisePropertyChanged(nameof(IsVisible));

            // A close before the model arrives has no message id, so only visibility changes.
            if (_model == null)
            {
                return;
            }

            _telemetryService.MessageClosed(
                new NcpMessageClosedArgs
                {
                    CloseReason = _closeReasonConverter.Convert(e.ClosingReason),
                    MtsMessageId = _model.MessageId.Id,
                    DisplayContext = Oxygen.Ncp.DisplayContext.DashboardBanner
                });
        }
    }
}
