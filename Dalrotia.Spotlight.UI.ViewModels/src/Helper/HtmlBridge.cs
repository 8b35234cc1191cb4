/*
 * Serves as the COM-visible object that scripts in an embedded HTML view call into. Scripts use it
 * to make ACP requests and subscriptions, to raise host events (close, error, telemetry, log,
 * configuration, title bar, plans page), to open URLs, and to query features and the product
 * version. Results go back to the script by invoking a script callback object through
 * IInvokeMethodHelper. Each callback is posted to the synchronization context captured when the
 * script made the call. Subscriptions keep the bridge and callback in arrays that Dispose clears,
 * which turns later notifications into no-ops. ACP response errors are logged and then re-raised
 * through HtmlErrorReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// AutoDual generates a class interface, so scripts can call the public members. Members marked
    /// ComVisible(false) are kept out of it.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ExportEx(typeof(IHtmlBridge))]
    [TransientReuse]
    public class HtmlBridge : IHtmlBridge, IDisposable
    {
        private readonly IInvokeMethodHelper _invokeMethodHelper;
        private readonly ISmartScanResultsPayloadProvider _payloadProvider;
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly ISpotlightVersion _spotlightVersion;
        /// <summary>
        /// Used only in log messages. It is set by the page itself through the script from
        /// GetInitializationScript.
        /// </summary>
        private string _currentUri;
        /// <summary>
        /// Each entry is a two-slot array of bridge and callback. The list itself is the lock for
        /// adding entries and for clearing them in Dispose.
        /// </summary>
        private readonly List<object[]> _subscriptions = new List<object[]>();

        public event EventHandler<CloseHtmlViewEventArgs> CloseHtmlView;
        public event EventHandler<HtmlErrorEventArgs> HtmlErrorReceived;
        public event EventHandler<HtmlTelemetryEventArgs> TelemetryEvent;
        public event EventHandler<HtmlLogEventArgs> LogEvent;
        public event EventHandler<HtmlConfigurationEventArgs> ConfigurationChanged;
        public event EventHandler<TitlebarVisibilityEventArgs> TitlebarVisibilityChanged;
        public event EventHandler<OpenPlansPageEventArgs> OpenPlansPageRequested;

        protected IDefaultBrowserLauncher DefaultBrowserLauncher { get; }
        protected IAcpClient AcpClient { get; }
        protected ILogger Logger { get; } = LoggerFactory.GetLogger<HtmlBridge>();

        public HtmlBridge(IAcpClient acpClient, IDefaultBrowserLauncher defaultBrowserLauncher,
            IInvokeMethodHelper invokeMethodHelper, ISmartScanResultsPayloadProvider payloadProvider,
            IReadOnlyProductFeatureSet featureSet, ISpotlightVersion spotlightVersion)
        {
            DefaultBrowserLauncher = defaultBrowserLauncher;

            AcpClient = acpClient;
            // Detached again in Dispose, so a disposed bridge stops turning ACP errors into
            // HtmlErrorReceived events.
            AcpClient.ResponseError += AcpClientOnResponseError;
            _invokeMethodHelper = invokeMethodHelper;
            _payloadProvider = payloadProvider;
            _featureSet = featureSet;
            _spotlightVersion = spotlightVersion;
        }

        public void AcpGet(string host, string path, object callback)
        {
            // Captured on the calling thread, so the ACP response reaches the script on the thread
            // that made the request. When there is no context, the callback runs on whatever
            // thread the ACP client answers on.
            var capturedContext = SynchronizationContext.Current;
            AcpClient.Get(new Request(host, path, null), response => { HandleAcpResponse(nameof(AcpGet), response, callback, capturedContext); });
        }

        public void AcpBackendPost(string path, string payloadJson, object callback)
        {
            var capturedContext = SynchronizationContext.Current;
            // The host is always "backend"; scripts only choose the path and the JSON body.
            AcpClient.Post(new Request("backend", path, payloadJson), response => { HandleAcpResponse(nameof(AcpBackendPost), response, callback, capturedContext); });
        }

        public void AcpSubscribe(string host, string path, object callback)
        {
            var capturedContext = SynchronizationContext.Current;
            // Every notification posted for this subscription calls the same script callback
            // again, until this bridge is disposed.
            var subscription = new object[] { this, callback };
            // Locked because Dispose clears the list, and it may run on another thread.
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            AcpClient.Subscribe(host, path, notification =>
            {
                // The handler reads the bridge and callback from the array each time instead of
                // capturing them, so once Dispose has nulled both slots, notifications still
                // arriving are dropped by the null check.
                var bridge = subscription[0] as HtmlBridge;
                var subscribedCallback = subscription[1];
                if (bridge != null && subscribedCallback != null)
                {
                    bridge.HandleAcpNotification(nameof(AcpSubscribe), notification, subscribedCallback, capturedContext);
                }
            });
        }

        public void CloseHtml(string info)
        {
            CloseHtmlView?.Invoke(this, new CloseHtmlViewEventArgs
            {
                Info = info
            });
        }

        public void HtmlError(string error)
        {
            HtmlErrorReceived?.Invoke(this, new HtmlErrorEventArgs
            {
                Error = error
            });
        }

        public void SetTitlebarVisibility(string value)
        {
            // Only "true" in any casing makes the title bar visible; null, "false" or any other
            // text hides it.
            TitlebarVisibilityChanged?.Invoke(this, new TitlebarVisibilityEventArgs
            {
                IsVisible = string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase)
            });
        }

        public void SendMixpanelEvent(string eventName, string data)
        {
            TelemetryEvent?.Invoke(this, new HtmlTelemetryEventArgs
            {
                EventName = eventName, Attributes = data
            });
        }

        public void WriteLog(string level, string message)
        {
            LogEvent?.Invoke(this, new HtmlLogEventArgs
            {
                Level = level, Message = message
            });
        }

        public void SetConfiguration(string name, string value)
        {
            ConfigurationChanged?.Invoke(this, new HtmlConfigurationEventArgs
            {
                Name = name, Value = value
            });
        }

        public void OpenUrl(string url)
        {
            // Relative or malformed strings make the Uri constructor throw, and the exception goes
            // back to the calling script.
            var uri = new Uri(url);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                Logger.Warning("Refusing to open URL with unsupported scheme {Scheme}", uri.Scheme);
                return;
            }

            DefaultBrowserLauncher.Open(uri);
        }

        public void OpenPlansPage(string url)
        {
            // Nothing is opened here; the host's handler for OpenPlansPageRequested decides what
            // happens with the URL.
            OpenPlansPageRequested?.Invoke(this, new OpenPlansPageEventArgs()
            {
                Url = url
            });
        }

        public void SetCurrentUri(string uri)
        {
            _currentUri = uri;
        }

        public void FetchSmartScanResults(object callback)
        {
            var capturedContext = SynchronizationContext.Current;
            // The payload is built at call time and passed to the callback as a single string
            // argument.
            HandleJavascriptCallback(nameof(FetchSmartScanResults), callback, capturedContext, _payloadProvider.GetPayload().ToString());
        }

        public bool? IsFeatureEnabled(string feature)
        {
            // Null or empty names give null instead of false, so the script can tell a bad query
            // apart from a disabled feature.
            if (string.IsNullOrEmpty(feature))
            {
                Logger.Warning("Empty feature name queried");
                return null;
            }

            // Also null when no feature set was injected.
            return _featureSet?.Contains(feature);
        }

        public string GetProductVersion()
        {
            return _spotlightVersion.ToFullVersion();
        }

        [ComVisible(false)]
        public string GetInitializationScript(string hostName)
        {
            return $"window.{hostName}.SetCurrentUri(document.location.href.split('?')[0]);";
        }

        [ComVisible(false)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                AcpClient.ResponseError -= AcpClientOnResponseError;
                lock (_subscriptions)
                {
                    foreach (var subscription in _subscriptions)
                    {
                        // Nulling both slots is what the subscription handlers check for. Clearing
                        // only the list would leave them holding the bridge and the callback.
                        Array.Clear(subscription, 0, subscription.Length);
                    }
                    _subscriptions.Clear();
                }
            }
        }

        protected void HandleAcpResponse(string method, Response response, object callback, SynchronizationContext synchronizationContext)
        {
            // The callback gets two arguments, the HTTP status code followed by the response body.
            HandleJavascriptCallback(method, callback, synchronizationContext, response.HttpStatusCode, response.Body);
        }

        protected void HandleAcpNotification(string method, Notification notification, object callback, SynchronizationContext synchronizationContext)
        {
            HandleJavascriptCallback(method, callback, synchronizationContext, notification.Body);
        }

        // Calling back other JavaScript methods from the C# code.
        // Using callbacks bypasses a lot of issues that could arise when directly calling JavaScript functions from C#
        protected void HandleJavascriptCallback(string method, object callback, SynchronizationContext synchronizationContext, params object[] args)
        {
            // There are cases that some of the arguments being passed to the callback (jScriptFunc) aren't (yet) transferable to scripting objects.
            // Therefore log the exception and go on.
            ExecuteInContext(synchronizationContext, () =>
            {
                // Runs inside the posted action, so a failing callback is logged and never thrown
                // back to the ACP client or to the context's message loop.
                try
                {
                    // Calling back other JavaScript methods from the C# code.
                    // Using callbacks bypasses a lot of issues that could arise when directly calling JavaScript functions from C#
                    Logger.Debug("Calling back for {MethodName} on {Uri}", method, _currentUri);
                    _invokeMethodHelper.InvokeMethod(callback, args);
                }
                catch (Exception ex)
                {
                    // The code switches on the HResult of the inner exception, not the outer one.
                    // These two values are logged only as a warning, as the message describes a
                    // callback that became invalid.
                    switch (ex.InnerException?.HResult)
                    {
                        case unchecked((int)0x80070005):
                        case unchecked((int)0x8007139F):
                            Logger.Warning("Executing callback failed for {MethodName}. Callback object probably became/is invalid. Uri: {Uri}", method, _currentUri);
                            break;
                        default:
                            // A null args array is treated as empty, and null arguments show up as
                            // empty entries in the joined text.
                            var arguments = string.Join(", ", (args ?? Array.Empty<object>()).Select(arg => arg?.ToString()));
                            Logger.Debug("Failed to execute callback for {MethodName} with arguments: {Arguments}", method, arguments);
                            Logger.Error(ex, "Executing callback failed for {MethodName} on {Uri}", method, _currentUri);
                            break;
                    }
                }
            });
        }

        private static void ExecuteInContext(SynchronizationContext context, Action action)
        {
            // With no context the action runs synchronously on the current thread. Otherwise Post
            // queues it, and the caller returns before the callback has run.
            if (context == null)
            {
                action();
                return;
            }

            context.Post(state =>
            {
                action();
            }, null);
        }

        /// <summary>
        /// Raised by the ACP client. The error text is logged and then handed to the page's host
        /// through the same HtmlErrorReceived event that scripts use.
        /// </summary>
        private void AcpClientOnResponseError(object sender, string error)
        {
            Logger.Warning("ACP response error: {Error}", error);
            HtmlError(error);
        }
    }
}
