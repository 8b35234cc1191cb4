using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Exceptions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Common.Web;
using DryIoc;
using IContainer = DryIoc.IContainer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;

/// <summary>
/// Base implementation for Html view models.
/// </summary>
/// <seealso cref="Dalrotia.Spotlight.UI.Common.ViewModels.ViewModel" />
/// <seealso cref="Dalrotia.Spotlight.UI.Common.Interfaces.IWebContentProvider" />
/// <seealso cref="Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.IEmbeddedBrowserContent" />
public abstract class HtmlViewModelBase : ViewModel, IWebContentProvider
{
    protected static readonly Uri EmptyUri = new("about:blank");

    /// <summary>
    /// URLs from SetupUrl calls that arrive while a drain is already running wait here; the call
    /// that owns the drain loop applies them in arrival order.
    /// </summary>
    private readonly ConcurrentQueue<IUrlDetails> _urlQueue = new();

    private readonly IDisposable? _connectionSubscription;
    private readonly IViewResolver _viewResolver;

    /// <summary>
    /// 1 while one caller is draining _urlQueue, 0 otherwise; it is only changed through
    /// Interlocked.
    /// </summary>
    private int _isProcessingUrlQueue;

    private bool _isConnected = true;

    private IHtmlEventsHandler? _eventsHandler;
    private bool _isContentRendered;
    private IHtmlBridge? _objectForScripting;
    private bool _preloadViewScheduled;
    private Uri _pendingUrl = EmptyUri;
    private bool _shouldShow;
    private Uri _url = EmptyUri;

    /// <summary>
    /// Initializes a new instance of the <see cref="HtmlViewModelBase" /> class.
    /// </summary>
    protected HtmlViewModelBase(IInternetConnectionFeed connectionFeed, IViewResolver viewResolver)
    {
        _viewResolver = viewResolver;
        _connectionSubscription = connectionFeed
            .Subscribe(
                x =>
                {
                    Logger.Debug("{Type}.IsConnected: {IsConnected}", GetType().Name, x);
                    IsConnected = x;
                });

        // The feed may call back during Subscribe and set IsConnected, so the initial visibility
        // is read from _isConnected after subscribing.
        _shouldShow = _isConnected;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HtmlViewModelBase" /> class.
    /// </summary>
    protected HtmlViewModelBase(IInternetConnectionFeed connectionFeed, IViewResolver viewResolver, ITelemetryServiceClient telemetry, ITranslator translator)
        : base(telemetry, translator)
    {
        _viewResolver = viewResolver;

        _connectionSubscription = connectionFeed
            .Subscribe(
                x =>
                {
                    IsConnected = x;
                });

        _shouldShow = _isConnected;
    }

    /// <summary>Gets the OK command.</summary>
    public abstract ICommand OkCommand { get; }

    /// <summary>
    /// When false, connectivity changes no longer drive ShouldShow; each Url set turns it back on.
    /// </summary>
    protected bool IsConnectivityCheckEnabled { get; set; } = true;

    /// <summary>
    /// Gets the host's Internet connectivity status.
    /// </summary>
    /// <value>
    /// <c>true</c> if connected to the Internet; otherwise, <c>false</c>.
    /// </value>
    public bool IsConnected
    {
        get => _isConnected;
        set
        {
            _isConnected = value;
            // A URL deferred while offline is applied once the connection returns, and the pending
            // slot is reset to EmptyUri so it is loaded only once.
            if (_isConnected && (EmptyUri != _pendingUrl))
            {
                Url = _pendingUrl;
                _pendingUrl = EmptyUri;
            }

            RaisePropertyChanged(nameof(IsConnected));

            if (IsConnectivityCheckEnabled)
            {
                ShouldShow = _isConnected;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the content of the page has to be shown.
    /// </summary>
    public virtual bool ShouldShow
    {
        get => _shouldShow;
        private set
        {
            SetProperty(ref _shouldShow, value);
            // IsContentRendered depends on _shouldShow, so its change must be raised as well.
            RaisePropertyChanged(nameof(IsContentRendered));
        }
    }

    /// <inheritdoc />
    public bool IsContentRendered
    {
        // Hidden content counts as rendered, so anything waiting on rendering does not wait for a
        // page that will never be shown.
        get => _isContentRendered || !_shouldShow;
        set => SetProperty(ref _isContentRendered, value);
    }

    /// <inheritdoc />
    public IContainer DiContainer => Container;

    /// <summary>Gets or sets the Url.</summary>
    public virtual Uri Url
    {
        get => _url;
        protected set
        {
            // Every URL change gets a fresh script bridge; the old one is detached and disposed
            // first so its events stop reaching this view model.
            ReattachObjectForScripting();
            ShouldShow = IsConnected;
            IsConnectivityCheckEnabled = true;
            if (ShouldShow)
            {
                _url = value;
                Logger.Debug("Set URL to {Url}", value);
            }
            else
            {
                // While offline the requested URL is parked in _pendingUrl and the browser is
                // shown about:blank; IsConnected applies it when the connection returns.
                _pendingUrl = value;
                _url = EmptyUri;
                Logger.Debug("Waiting for connection before setting URL to {Url}", value);
            }

            RaisePropertyChanged();
        }
    }

    /// <inheritdoc />
    public IHtmlBridge? ObjectForScripting
    {
        get => _objectForScripting;
        set
        {
            _objectForScripting = value;
            RaisePropertyChanged();
        }
    }

    /// <inheritdoc />
    public IHtmlEventsHandler? EventsHandler
    {
        get => _eventsHandler;
        set
        {
            _eventsHandler = value;
            RaisePropertyChanged(nameof(EventsHandler));
        }
    }

    /// <inheritdoc />
    public bool UrlIsSet { get; set; }

    /// <inheritdoc />
    public virtual void SetupUrl(IUrlDetails urlDetails)
    {
        UrlIsSet = true;
        _urlQueue.Enqueue(urlDetails);
        // Only the first concurrent caller drains the queue; later callers return straight after
        // enqueuing and their URLs are applied by that caller's loop.
        if (Interlocked.CompareExchange(ref _isProcessingUrlQueue, 1, 0) != 0)
        {
            return;
        }

        while (_urlQueue.TryDequeue(out var args))
        {
            OnBeforeUrlSetup(args, out var stopLoading);
            if (stopLoading)
            {
                // A URL that a subclass stops is dropped, and Url keeps its previous value.
                continue;
            }

            Url = args.Uri;
            OnAfterUrlSetup(args);
        }

        // A URL enqueued after the last TryDequeue but before this reset is not applied until the
        // next SetupUrl call.
        Interlocked.CompareExchange(ref _isProcessingUrlQueue, 0, 1);
    }

    /// <summary>
    /// Called when [before URL setup].
    /// </summary>
    /// <param name="urlDetails">The URL details.</param>
    /// <param name="stopLoading">OUT: Optionally stops loading the URL.</param>
    protected virtual void OnBeforeUrlSetup(IUrlDetails urlDetails, out bool stopLoading)
    {
        // Subclasses that only need a notification override the simpler overload; overriding this
        // one lets them cancel the load.
        OnBeforeUrlSetup(urlDetails);
        stopLoading = false;
    }

    /// <summary>
    /// Called when [before URL setup].
    /// </summary>
    /// <param name="urlDetails">The URL details.</param>
    protected virtual void OnBeforeUrlSetup(IUrlDetails urlDetails)
    {
    }

    /// <summary>
    ///  Called when [after URL setup].
    /// </summary>
    /// <param name="urlDetails">The URL details.</param>
    protected virtual void OnAfterUrlSetup(IUrlDetails urlDetails)
    {
    }

    protected virtual IHtmlBridge CreateHtmlBridge()
    {
        return Container.Resolve<IHtmlBridge>();
    }

    protected virtual void Attach(IHtmlBridge htmlBridge)
    {
        htmlBridge.CloseHtmlView += OnCloseHtmlView;
        htmlBridge.HtmlErrorReceived += OnHtmlErrorReceived;
        htmlBridge.TelemetryEvent += OnHtmlTelemetryEvent;
        htmlBridge.LogEvent += OnLogEvent;
        htmlBridge.ConfigurationChanged += OnConfigurationChanged;
        htmlBridge.TitlebarVisibilityChanged += OnTitlebarVisibilityChanged;
        htmlBridge.OpenPlansPageRequested += OnOpenPlansPageRequested;
    }

    protected virtual void Detach(IHtmlBridge htmlBridge)
    {
        htmlBridge.CloseHtmlView -= OnCloseHtmlView;
        htmlBridge.HtmlErrorReceived -= OnHtmlErrorReceived;
        htmlBridge.TelemetryEvent -= OnHtmlTelemetryEvent;
        htmlBridge.LogEvent -= OnLogEvent;
        htmlBridge.ConfigurationChanged -= OnConfigurationChanged;
        htmlBridge.TitlebarVisibilityChanged -= OnTitlebarVisibilityChanged;
        htmlBridge.OpenPlansPageRequested -= OnOpenPlansPageRequested;
    }

    /// <summary>
    /// Resolves viewKey on the UI thread after delaySeconds, so the view is ready before it is
    /// needed. Further calls are ignored until the scheduled one has run.
    /// </summary>
    protected void PreloadViewAsync(string viewKey, int delaySeconds)
    {
        if (_preloadViewScheduled)
        {
            return;
        }

        _preloadViewScheduled = true;
        Task.Run(
            () =>
            {
                // This blocks a thread-pool thread for the whole delay, for example 5 seconds for
                // delaySeconds = 5.
                Thread.Sleep(TimeSpan.FromSeconds(delaySeconds));
                UiThreadDispatcher.Invoke(
                    () =>
                    {
                        _ = _viewResolver.GetView(viewKey);
                    });
                // Cleared only after the view has been resolved, so a second preload can be
                // scheduled from then on.
                _preloadViewScheduled = false;
            });
    }

    /// <summary>
    /// Called when [html telemetry event].
    /// </summary>
    /// <param name="sender">Event caller object.</param>
    /// <param name="args">The <see cref="HtmlTelemetryEventArgs"/> instance containing the event data.</param>
    protected virtual void OnHtmlTelemetryEvent(object sender, HtmlTelemetryEventArgs args)
    {
        var logger = LoggerFactory.GetLogger<HtmlViewModelBase>();
        logger.Debug("Telemetry event {EventName} with attributes {Attributes}", args.EventName, args.Attributes);
        // Only the two purchase events are forwarded; their attribute JSON is passed through
        // unchanged. Every other name is logged as an error.
        switch (args.EventName)
        {
            case "Spotlight Purchase Click":
                TelemetryService.PurchaseClick(new()
                {
                    ParametersJson = args.Attributes
                });
                break;
            case "Spotlight Purchase Screens":
                TelemetryService.PurchaseScreens(new()
                {
                    ParametersJson = args.Attributes
                });
                break;
            default:
                Logger.Error("Unexpected telemetry event: \"{EventName}\"", args.EventName);
                break;
        }
    }

    /// <summary>
    /// Called when close HTML view event is received.
    /// </summary>
    /// <param name="sender">The event sender. Might be whichever. Cannot be assumed it is the HTML view.</param>
    /// <param name="args">The <see cref="CloseHtmlViewEventArgs"/> instance containing the event data.</param>
    protected virtual void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
    {
        IsContentRendered = false;
    }

    protected virtual void OnHtmlErrorReceived(object sender, HtmlErrorEventArgs args)
    {
    }

    /// <summary>
    /// Called when feature configuration changed.
    /// </summary>
    /// <param name="sender">Event caller object.</param>
    /// <param name="e">The <see cref="HtmlConfigurationEventArgs"/> instance containing the event data.</param>
    protected virtual void OnConfigurationChanged(object sender, HtmlConfigurationEventArgs e)
    {
    }

    /// <summary>
    /// Called when titlebar's visibility changed.
    /// </summary>
    /// <param name="sender">Event caller object.</param>
    /// <param name="e">The <see cref="TitlebarVisibilityEventArgs"/> instance containing the event data.</param>
    protected virtual void OnTitlebarVisibilityChanged(object sender, TitlebarVisibilityEventArgs e)
    {
    }

    /// <summary>
    /// Called when open plans page is requested.
    /// </summary>
    /// <param name="sender">Event caller object.</param>
    /// <param name="args">The <see cref="OpenPlansPageEventArgs"/> instance containing the event data.</param>
    protected virtual void OnOpenPlansPageRequested(object sender, OpenPlansPageEventArgs args)
    {
    }

    protected override void Dispose(bool disposing)
    {
        // The base class is disposed first. The connection subscription is released only on
        // explicit disposal, not from a finalizer.
        base.Dispose(disposing);
        if (!disposing)
        {
            return;
        }

        _connectionSubscription?.Dispose();
    }

    private void ReattachObjectForScripting()
    {
        // On the first URL set there is no previous bridge, so only the new one is created and
        // attached.
        if (ObjectForScripting is { } prevHtmlBridge)
        {
            Detach(prevHtmlBridge);
            prevHtmlBridge.Dispose();
        }

        var htmlBridge = CreateHtmlBridge();
        Attach(htmlBridge);

        // The new bridge is attached before it is published, so no script event can arrive
        // unhandled.
        ObjectForScripting = htmlBridge;
    }

    private void OnLogEvent(object sender, HtmlLogEventArgs e)
    {
        var logger = LoggerFactory.GetLogger<HtmlViewModelBase>();
        // Page log levels are matched by exact, case-sensitive name; any other level is dropped
        // silently.
        switch (e.Level)
        {
            case "Fatal":
            case "Error":
                var exceptionMessage = e.Message;
                // Error and Fatal messages are expected to be JSON objects; anything else is
                // logged whole. When there is an Exception property, only that part is logged, otherwise
                // the whole message.
                JObject? messageAsJson = null;
                try
                {
                    messageAsJson = JObject.Parse(exceptionMessage);
                }
                catch (JsonReaderException)
                {
                }

                if (messageAsJson != null && messageAsJson.TryGetValue("Exception", out var exceptionJson))
                {
                    // Error-level page messages are also logged at Fatal.
                    logger.Fatal(new HtmlException(exceptionJson.ToString()), "HTML error");
                }
                else
                {
                    logger.Fatal(new HtmlException(e.Message), "HTML error");
                }

                break;
            case "Warning":
                logger.Warning("{Message}", e.Message);
                break;
            case "Information":
                logger.Information("{Message}", e.Message);
                break;
            case "Verbose":
                logger.Verbose("{Message}", e.Message);
                break;
            case "Debug":
                logger.Debug("{Message}", e.Message);
                break;
        }
    }
}
