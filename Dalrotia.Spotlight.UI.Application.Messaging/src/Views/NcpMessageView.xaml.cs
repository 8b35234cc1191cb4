/*
 * Shows a message inside an embedded browser. The window stays hidden and out of Alt+Tab while the
 * browser is set up. The view model's native bridge is exposed to page scripts, and every page
 * request is answered from streams the view model prepared. The window appears only after
 * navigation completes. Failures during setup or in the navigation handler close the window, and
 * closing notifies the view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views;

public partial class NcpMessageView
{
    private readonly ITaskBarHider _taskBarHider;
    private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<NcpMessageView>();

    public NcpMessageView(IMessagingViewModel messagingViewModel, ITaskBarHider taskBarHider)
    {
        _taskBarHider = taskBarHider;
        InitializeComponent();

        DataContext = messagingViewModel;
    }

    /// <summary>
    /// This is async void, so any exception must be caught here. On failure the window closes
    /// rather than staying hidden with no content.
    /// </summary>
    protected override async void OnContentRendered(EventArgs e)
    {
        try
        {
            _logger.Debug("Initializing embedded browser {Value}", _embeddedBrowserControl);
            await _embeddedBrowserControl.EnsureInitialized();

            await InitializeBrowser();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Embedded browser control failed to initialize");
            Close();
        }
    }

    /// <summary>
    /// The window is hidden at load and shown later by the NavigationCompleted handler, once the
    /// page has loaded.
    /// </summary>
    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        _taskBarHider.HideFromAltTab(this);
        Hide();
    }

    private async void MainWindow_Closed(object sender, EventArgs e)
    {
        try
        {
            // The cast throws if the data context is not an INcpMessageViewModel; that is caught
            // and logged like any other failure.
            await ((INcpMessageViewModel) DataContext).OnWindowClosed();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Exception in handling NCP window close event");
        }
    }

    private async Task InitializeBrowser()
    {
        INcpMessageViewModel viewModel = (INcpMessageViewModel) DataContext;

        // Lets the view model invoke callbacks in page script through the browser.
        viewModel.SetNativeBridgeCallbackInvoker((callback, args) => _embeddedBrowserControl.EmbeddedBrowser.InvokeCallback(callback, args));
        _embeddedBrowserControl.EmbeddedBrowser.ExposeHostObject("NCP", viewModel.NativeBridge);

        // Runs before any page script and binds a global constant NCP to the synchronous proxy of
        // the host object exposed above.
        await _embeddedBrowserControl.EmbeddedBrowser.AddScriptToRunBeforeParsingHtmlAsync("const NCP = window.chrome.webview.hostObjects.sync.NCP;");
        _logger.Debug("{Name}: Waiting for bridge script", nameof(InitializeBrowser));
        // Awaited first because the view model's PlatformBridgeScript is read only after this
        // completes.
        await viewModel.EnsurePlatformBridgeScriptReady();
        _logger.Debug("{Name}: bridge script ready", nameof(InitializeBrowser));
        await _embeddedBrowserControl.EmbeddedBrowser.AddScriptToRunBeforeParsingHtmlAsync(viewModel.PlatformBridgeScript);
        await _embeddedBrowserControl.EmbeddedBrowser.AddScriptToRunBeforeParsingHtmlAsync(Oxygen.Ncp.Evaluator.NcpEvaluatorSupport.CreateSetMessageIdScript(viewModel.MessageId, Oxygen.Ncp.Evaluator.NcpEvaluatorSupport.ContextAlert));

        _logger.Debug("{Name}: waiting on resources", nameof(InitializeBrowser));
        // The request handler below reads ResourceStreams, so the streams must be ready before
        // navigation starts.
        await viewModel.EnsureResourceStreamsReady();
        _logger.Debug("{Name}: ResourceStreams ready", nameof(InitializeBrowser));

        _embeddedBrowserControl.EmbeddedBrowser.WebResourceRequested += (sender, args) =>
        {
            _logger.Debug("WebView Request {Uri}", args.Request.Uri.AbsolutePath);
            // The root path serves index.html. Any other path drops its leading slash to form the
            // key, so /img/a.png looks up img/a.png.
            if ("/" == args.Request.Uri.AbsolutePath)
            {
                if (viewModel.ResourceStreams.TryGetValue("index.html", out var stream))
                {
                    // Rewound so that a stream already read by an earlier request is sent from its
                    // start.
                    stream.Position = 0;
                    args.Response = WebResourceResponse.CreateOkResponse(stream);
                }
                else
                {
                    _logger.Error("The viewmodel has no stream prepared for the requested URI: index.html");
                    args.Response = WebResourceResponse.NotFound;
                }
            }
            else
            {
                if (viewModel.ResourceStreams.TryGetValue(args.Request.Uri.AbsolutePath.Substring(1), out var webResourceStream))
                {
                    webResourceStream.Position = 0;
                    args.Response = WebResourceResponse.CreateOkResponse(webResourceStream);
                }
                else
                {
                    _logger.Error("The viewmodel has no stream prepared for the requested URI: {Uri}", args.Request.Uri.AbsolutePath.Substring(1));
                    args.Response = WebResourceResponse.NotFound;
                }
            }
        };
        _embeddedBrowserControl.EmbeddedBrowser.NavigationCompleted += async (_, _) =>
        {
            try
            {
                _logger.Debug("NavigationCompleted - showing window");
                NcpMessageViewModel viewModel = (NcpMessageViewModel)DataContext;
                // The page's answer decides whether the view model's own telemetry is suppressed,
                // and it is set before OnWindowShown runs.
                var sendsDirectly = await _embeddedBrowserControl.EmbeddedBrowser.SendsTelemetryViaMessageShownProductApi();
                viewModel.SuppressTelemetry = sendsDirectly;
                ((NcpMessageViewModel) DataContext).OnWindowShown();
                // This is the first point at which the window becomes visible.
                Show();
                _embeddedBrowserControl.EmbeddedBrowser.UpdateWindowPosition();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception in handling NCP navigation completed event");
                Close();
            }
        };
        // The wildcard filter routes every request to the WebResourceRequested handler, which is
        // attached before Navigate so the first request is covered.
        _embeddedBrowserControl.EmbeddedBrowser.AddResourceRequestInterception("*");
        _embeddedBrowserControl.EmbeddedBrowser.Navigate(KnownUris.DalrotiaMessageUri);
    }
}
