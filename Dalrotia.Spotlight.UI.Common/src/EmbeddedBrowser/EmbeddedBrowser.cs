/*
 * Wraps a WPF WebView2 control behind IEmbeddedBrowser and IWebHost. Initialize must run first: it
 * builds an environment with an incognito argument and a cache folder under local application
 * data, places the control in a ContentPresenter, waits for the core, subscribes to core events
 * and applies settings. Many public calls are marshaled onto the dispatcher captured at
 * construction and reach the core through Core, which throws until that setup is done. Core events
 * are re-raised as this class's own events, and WebResourceRequested lets subscribers such as the
 * nested interceptor supply a response that is turned into a WebView2 response. Legacy bridge
 * exposure is serialized by a semaphore and remembers the last bridge, so exposing it again does
 * nothing and a different bridge replaces the old host object and scripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;
using DryIocAttributes;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Serilog;

using Color = System.Drawing.Color;
using Environment = System.Environment;
using EventArgs = System.EventArgs;
using ScriptId = System.String;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    /// <summary>
    /// Provides methods and properties for managing navigation within a WebView2 control, as well as listening for navigation changes.
    /// </summary>
    [ExportEx(typeof(IEmbeddedBrowser), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    internal sealed class EmbeddedBrowser
        : IEmbeddedBrowser, IWebHost, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<EmbeddedBrowser>();
        /// <summary>
        /// Backs IsDisposed; Dispose checks it first, so a second Dispose call returns without
        /// touching anything.
        /// </summary>
        private readonly BooleanDisposable _disposable = new();
        /// <summary>
        /// A single-slot lock that makes each ExposeLegacyHostObject run finish its remove-then-add
        /// sequence before the next one starts; it is disposed in Dispose.
        /// </summary>
        private readonly SemaphoreSlim _bridgeSemaphore = new(1, 1);
        /// <summary>
        /// Every marshaled call runs on this dispatcher, which belongs to the thread that ran the
        /// constructor.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly IDragDropState _dragDropState;
        private readonly IEmbeddedBrowserDropTarget _dropTarget;
        private readonly IEmbeddedBrowserSettings _settings;
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly IInvokeMethodHelper _invokeMethodHelper;
        private readonly IJavaScriptHostObjectAdapterGenerator _javaScriptHostAdapter;

        /// <summary>
        /// Null until Initialize; Source, Show, SuspendAsync and UpdateWindowPosition dereference
        /// it directly, so they require Initialize first.
        /// </summary>
        private WebView2 _webView;
        private ContentPresenter _contentPresenter;
        /// <summary>
        /// Created by the first InterceptRequests call; later calls only swap its content.
        /// </summary>
        private WebResourceRequestInterceptor _interceptor;
        /// <summary>
        /// Set when the main browser process exits; Dispose then skips unhooking the core event
        /// handlers.
        /// </summary>
        private bool _isMainProcessFailed;
        /// <summary>
        /// The most recently exposed legacy bridge with its name and document-created script ids;
        /// empty until the first SetLegacyScriptsHostAsync.
        /// </summary>
        private Maybe<HostObjectInitializationData> _bridgeData;
        /// <summary>
        /// Kept even before the control exists, so Initialize can apply it to the new control.
        /// </summary>
        private Color _backgroundColor = Color.White;

        public EmbeddedBrowser(
            IDragDropState dragDropState,
            IEmbeddedBrowserDropTarget target,
            IEmbeddedBrowserSettings settings,
            IDefaultBrowserLauncher defaultBrowserLauncher,
            IInvokeMethodHelper invokeMethodHelper,
            IJavaScriptHostObjectAdapterGenerator javaScriptHostAdapter)
        {
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating
            // one if that thread has none.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _dragDropState = dragDropState;
            _dropTarget = target;
            _settings = settings;
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _invokeMethodHelper = invokeMethodHelper;
            _javaScriptHostAdapter = javaScriptHostAdapter;
        }

        public event EventHandler<NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<Uri> SourceChanged;
        public event EventHandler<WebResourceRequestedEventArgs> WebResourceRequested;
        public event EventHandler<NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler MainProcessFailed;

        public Uri Source => _webView.Source;

        public Color BackgroundColor
        {
            get => _backgroundColor;
            // Goes through SetBackgroundColor, so on Windows 7 or after a failed set the getter
            // keeps returning the previous color.
            set => SetBackgroundColor(value);
        }

        public bool IsDisposed => _disposable.IsDisposed;

        /// <summary>
        /// Throws both when the control is null and when its core does not exist yet, that is,
        /// until EnsureCoreWebView2Async in Initialize has completed.
        /// </summary>
        private CoreWebView2 Core => _webView?.CoreWebView2
                                     ?? throw new InvalidOperationException($"{nameof(WebView2)}.{nameof(CoreWebView2)} is not initialized.");

        public void Navigate(Uri uri)
        {
            // Dispatcher.Invoke blocks the caller until the navigation has been issued; only its
            // start happens here, and the outcome arrives through NavigationCompleted.
            _dispatcher.Invoke(() =>
            {
                _logger.Debug("Navigate {Uri}", uri);

                string url = uri.ToString();
                Core.Navigate(url);
            });
        }

        /// <summary>
        /// Not marshaled, so it must be called on the dispatcher thread; SetScriptsHost wraps it
        /// that way.
        /// </summary>
        public void ExposeHostObject(string exposedName, object obj)
        {
            Core.AddHostObjectToScript(exposedName, obj);
        }

        /// <summary>
        /// The returned id is what RemoveScriptToExecuteOnDocumentCreated takes; until removed, the
        /// script runs on every new document.
        /// </summary>
        public Task<ScriptId> AddScriptToRunBeforeParsingHtmlAsync(string javascript)
        {
            return Core.AddScriptToExecuteOnDocumentCreatedAsync(javascript);
        }

        /// <summary>
        /// Only requests matching a registered filter raise WebResourceRequested; the filter covers
        /// every resource context.
        /// </summary>
        public void AddResourceRequestInterception(string uriWildcard)
        {
            Core.AddWebResourceRequestedFilter(uriWildcard, CoreWebView2WebResourceContext.All);
        }

        public void UpdateWindowPosition()
        {
            _webView.UpdateWindowPos();
        }

        public void InvokeCallback(object callback, string result)
        {
            // Runs on the dispatcher thread; the result is passed as the callback's single
            // argument, and any exception is logged as a warning and not rethrown to the caller.
            void Invoke()
            {
                try
                {
                    _invokeMethodHelper.InvokeMethod(callback, new object[] { result });
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "Failed to invoke callback");
                }
            }

            _dispatcher.Invoke(Invoke);
        }

        public void SetScriptsHost(string name, object scriptsHost)
        {
            _dispatcher.Invoke(() => ExposeHostObject(name, scriptsHost));
        }

        public Task SetLegacyScriptsHostAsync(string name, IHtmlBridge bridge)
        {
            // Dispatcher.Invoke returns the task produced by the delegate, so the caller awaits
            // the whole exposure, including the semaphore wait.
            return _dispatcher.Invoke(() => ExposeLegacyHostObject(name, bridge));
        }

        public Task AddScriptAsync(string script)
        {
            return _dispatcher.Invoke(() => AddScriptToRunBeforeParsingHtmlAsync(script));
        }

        // Only use it for small, informational, scripts.
        // Can have undefined behavior during page navigation.
        public Task<string> ExecuteScriptAsync(string script)
        {
            // The code after await resumes on the dispatcher thread; WebView2 returns the script
            // result as a JSON-encoded string, which is logged and passed through unchanged.
            return _dispatcher.Invoke(async () =>
            {
                string result = await Core.ExecuteScriptAsync(script);

                _logger.Debug("Result of js execution: {Result}", result);

                return result;
            });
        }

        public void InterceptRequests(IWebContent content)
        {
            // The first call creates an interceptor subscribed to this class's
            // WebResourceRequested event and adds a "*" filter so every request passes through it;
            // later calls only replace the content, so neither the filter nor the handler is added
            // twice.
            _dispatcher.Invoke(() =>
            {
                if (_interceptor != null)
                {
                    _interceptor.ReplaceContent(content);
                }
                else
                {
                    _interceptor = new WebResourceRequestInterceptor(this, content);

                    AddResourceRequestInterception("*");
                }
            });
        }

        /// <summary>
        /// Scripts are registered before the navigation starts, so they run on the documents it
        /// creates, and each is removed again at the next NavigationCompleted; the returned task
        /// ends once the navigation is issued, not when the page has loaded.
        /// </summary>
        public Task ShowContentAsync(Uri uri, params string[] scripts)
        {
            async Task NavigateToUri()
            {
                foreach (string script in scripts)
                {
                    await AddOneTimeExecutableScript(script);
                }

                // Already on the dispatcher thread here, where Dispatcher.Invoke runs the delegate
                // inline instead of queueing it.
                Navigate(uri);
            }

            return _dispatcher.Invoke(NavigateToUri);
        }

        public void RefreshDisplay()
        {
            UpdateWindowPosition();
        }

        /// <summary>
        /// Only moves the existing control into another presenter and makes it visible; it creates
        /// nothing and needs Initialize to have run.
        /// </summary>
        public void Show(ContentPresenter contentPresenter)
        {
            _logger.Debug("Showing browser");

            _contentPresenter = contentPresenter;
            _contentPresenter.Content = _webView;
            _webView.Visibility = Visibility.Visible;
        }

        public async Task SuspendAsync()
        {
            _logger.Debug("Suspending browser");

            // The control is hidden before suspending, because WebView2 only suspends a view that
            // is not visible.
            _webView.Visibility = Visibility.Hidden;
            await Core.TrySuspendAsync();
        }

        /// <summary>
        /// The content is detached from the presenter before the control is disposed, so the
        /// presenter does not keep showing a disposed control.
        /// </summary>
        public void Dispose()
        {
            if (_disposable.IsDisposed)
            {
                return;
            }

            if (_contentPresenter != null)
            {
                _contentPresenter.Content = null;
            }

            // After the browser process has exited, the handlers stay attached and the control is
            // disposed directly.
            if (!_isMainProcessFailed)
            {
                CoreWebView2 webView2Core = _webView?.CoreWebView2;

                if (webView2Core != null)
                {
                    webView2Core.ProcessFailed -= OnProcessFailed;
                    webView2Core.NavigationStarting -= OnNavigationStarting;
                    webView2Core.WebResourceRequested -= OnWebResourceRequested;
                    webView2Core.SourceChanged -= OnSourceChanged;
                    webView2Core.NavigationCompleted -= OnNavigationCompleted;
                    webView2Core.NewWindowRequested -= OnNewWindowRequested;
                    webView2Core.ScriptDialogOpening -= OnScriptDialogOpening;
                }
            }

            // Marked disposed before the resources are released, so IsDisposed already reads true
            // while they are torn down.
            _disposable.Dispose();
            _interceptor?.Dispose();
            _webView?.Dispose();
            _bridgeSemaphore.Dispose();
        }

        /// <summary>
        /// The environment is created before the control, the stored background color is applied to
        /// the new control, and the control is placed in the presenter before the core is awaited;
        /// any failure is logged and rethrown.
        /// </summary>
        public async Task Initialize(ContentPresenter contentPresenter)
        {
            try
            {
                _logger.Debug("InitializeWebView - {ContentPresenter}", contentPresenter);

                Dalrotia.Common.Guards.Guard.NotNull(contentPresenter, nameof(contentPresenter));

                CoreWebView2Environment environment = await CreateEnvironment();
                _webView = new WebView2();

                SetBackgroundColor(_backgroundColor);
                _contentPresenter = contentPresenter;
                _contentPresenter.Content = _webView;

                _logger.Debug("Invoking EnsureCoreWebView2Async");

                // ConfigureAwait(true) keeps the continuation on the UI thread, where Core and its
                // settings are used next.
                await _webView.EnsureCoreWebView2Async(environment)
                              .ConfigureAwait(true);

                _logger.Debug("EnsureCoreWebView2Async successful");

                // Handlers are attached only now, because Core throws until the core exists.
                Core.ProcessFailed += OnProcessFailed;
                Core.NavigationStarting += OnNavigationStarting;
                Core.WebResourceRequested += OnWebResourceRequested;
                Core.SourceChanged += OnSourceChanged;
                Core.NavigationCompleted += OnNavigationCompleted;
                Core.NewWindowRequested += OnNewWindowRequested;
                Core.ScriptDialogOpening += OnScriptDialogOpening;

                InitializeSettings();

                _logger.Debug("InitializeWebView Complete");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception in InitializeWebView");

                throw;
            }
        }

        private void OnProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            // When the browser process exits, nothing is reloaded here; the flag is set and
            // MainProcessFailed subscribers decide what to do.
            if (e.ProcessFailedKind == CoreWebView2ProcessFailedKind.BrowserProcessExited)
            {
                _logger.Error("Main WebView2 process crashed ({ExitCode})", e.ExitCode);

                _isMainProcessFailed = true;

                MainProcessFailed?.Invoke(this, System.EventArgs.Empty);
            }
            else if (e.ProcessFailedKind == CoreWebView2ProcessFailedKind.RenderProcessExited)
            {
                _logger.Warning("Render WebView2 process crashed ({ExitCode}), reloading to fix", e.ExitCode);

                Core.Reload();
            }
            else
            {
                // Other process kinds are only logged.
                _logger.Warning("Secondary WebView2 process crashed: {Reason}", e.ProcessFailedKind);
            }
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            _logger.Debug("WebView2 Navigation Starting. NavigationId: {NavigationId}, Uri: {Uri}, Cancelled: {Cancelled}",
                          e.NavigationId,
                          e.Uri,
                          e.Cancel);

            // The Uri constructor throws if WebView2 reports a string it cannot parse.
            var navigationArgs = new NavigationStartingEventArgs(new Uri(e.Uri));

            NavigationStarting?.Invoke(this, navigationArgs);

            // The Cancel value left by the subscribers is copied back and overrides WebView2's own
            // value.
            e.Cancel = navigationArgs.Cancel;

            if (e.Cancel)
            {
                _logger.Debug("Navigation to {Uri} cancelled", e.Uri);
            }
        }

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs args)
        {
            // Media stays Media; every other WebView2 context, such as Image or Script, becomes
            // Other.
            static WebResourceContext ConvertContext(CoreWebView2WebResourceContext context)
            {
                return context switch
                       {
                           CoreWebView2WebResourceContext.Media => WebResourceContext.Media,
                           _ => WebResourceContext.Other
                       };
            }

            var resourceRequestedArgs = new WebResourceRequestedEventArgs(new Uri(args.Request.Uri),
                                                                          ConvertContext(args.ResourceContext));

            WebResourceRequested?.Invoke(this, resourceRequestedArgs);

            WebResourceResponse response = resourceRequestedArgs.Response;

            // When no subscriber set a response, the request continues to load normally.
            if (response == null)
            {
                return;
            }

            // Passed as the headers argument, so the response has no headers except the
            // Content-Type that may be appended below.
            const string nl = "\r\n";

            args.Response = Core.Environment.CreateWebResourceResponse(response.Content,
                                                                       response.StatusCode,
                                                                       response.ReasonPhrase,
                                                                       nl);

            if (response.StatusCode == 200 && args.Request.Uri.EndsWith(".svg"))
            {
                args.Response.Headers.AppendHeader("Content-Type", "image/svg+xml");
            }
        }

        private void OnSourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
            // Reports the control's current Source rather than anything read from the event args.
            SourceChanged?.Invoke(this, Source);
        }

        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            if (args.IsSuccess)
            {
                _logger.Debug("WebView2 Navigation Completed Successfully. NavigationId: {NavigationId}",
                              args.NavigationId);
            }
            else
            {
                _logger.Warning("WebView2 Navigation Failed. NavigationId: {NavigationId}, StatusCode: {StatusCode}, WebErrorStatus: {WebErrorStatus}",
                                args.NavigationId,
                                args.HttpStatusCode,
                                args.WebErrorStatus);
            }

            // Drag and drop is re-registered on the control's window handle after every
            // navigation, whether it succeeded or failed.
            _dragDropState.Disable(_webView.Handle, true);
            _dropTarget.Register(_webView.Handle, _dragDropState);

            // A success maps to Ok; failures go through TranslateWebErrorStatus, which throws for
            // any status it does not list.
            var navigationCompletedArgs = new NavigationCompletedEventArgs(args.IsSuccess ? WebErrorStatus.Ok : TranslateWebErrorStatus(args.WebErrorStatus),
                                                                           Source);

            NavigationCompleted?.Invoke(this, navigationCompletedArgs);
        }

        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs args)
        {
            // Set before the URI check, so WebView2 never opens its own window, even on the early
            // return.
            args.Handled = true;

            if (!Uri.TryCreate(args.Uri, UriKind.Absolute, out Uri uri))
            {
                _logger.Warning("WebView2 - {Func} - blocking new window {Args}",
                                nameof(OnNewWindowRequested),
                                args);

                return;
            }

            // An absolute URI is opened in the default browser instead of a new WebView2 window.
            _defaultBrowserLauncher.Open(uri);
        }

        private void OnScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs args)
        {
            // Default script dialogs are turned off in InitializeSettings, so this handler only
            // logs the request.
            _logger.Warning("Script requested a dialog, which is not supported: {@CoreWebView2ScriptDialogOpeningEventArgs}",
                            args);
        }

        private void InitializeSettings()
        {
            // A null settings object counts as debug mode off.
            bool isDeveloperSettingEnabled = _settings?.IsDebugMode ?? false;

            // Dev tools, accelerator keys and default context menus are enabled only in debug
            // mode; the four settings below are always off.
            Core.Settings.AreDevToolsEnabled = isDeveloperSettingEnabled;
            Core.Settings.AreBrowserAcceleratorKeysEnabled = isDeveloperSettingEnabled;
            Core.Settings.AreDefaultContextMenusEnabled = isDeveloperSettingEnabled;

            Core.Settings.IsStatusBarEnabled = false;
            Core.Settings.IsZoomControlEnabled = false;
            Core.Settings.IsPinchZoomEnabled = false;
            Core.Settings.AreDefaultScriptDialogsEnabled = false;
        }

        private async Task<CoreWebView2Environment> CreateEnvironment()
        {
            // The ?? binds before ?:, so a null _settings selects the empty branch; with port
            // 9222, for example, the arguments become "--remote-debugging-port=9222 -incognito ",
            // and without debug mode " -incognito ".
            string additionalBrowserArguments = _settings?.IsDebugMode ?? false
                ? $"--remote-debugging-port={_settings.DebuggingPort}"
                : string.Empty;

            string cachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                            "DalrotiaWebView2Cache");

            _logger.Debug("Environment: CachePath: {Cache}, Port {DebuggingPort}",
                          cachePath,
                          additionalBrowserArguments);

            // No language or target runtime version is given, and single sign-on with the OS
            // account is off.
            var opts = new CoreWebView2EnvironmentOptions($"{additionalBrowserArguments} -incognito ",
                                                                null,
                                                                null,
                                                                false);

            // A null browser folder selects the installed WebView2 runtime; cachePath becomes the
            // user data folder.
            return await CoreWebView2Environment.CreateAsync(null, cachePath, opts);
        }

        private void SetBackgroundColor(Color backgroundColor)
        {
            try
            {
                var osVersion = Environment.OSVersion.Version;

                // Version 6.1 returns early, before the stored color is updated.
                if (osVersion.Major == 6 && osVersion.Minor == 1)
                {
                    // cannot use transparent colors on Win 7
                    return;
                }

                if (_webView != null)
                {
                    _webView.DefaultBackgroundColor = backgroundColor;
                }

                // Stored only after the control accepted the color, so a throwing assignment
                // leaves the old value in place.
                _backgroundColor = backgroundColor;
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level only and are not rethrown to the caller.
                _logger.Debug(ex, "Couldn't set background color to {Color}", backgroundColor);
            }
        }

        /// <summary>
        /// Registers the script, then removes it at the first NavigationCompleted after
        /// registration, whichever navigation that belongs to; the handler also unsubscribes
        /// itself, so it runs at most once.
        /// </summary>
        private async Task AddOneTimeExecutableScript(string script)
        {
            ScriptId symbol = await AddScriptToRunBeforeParsingHtmlAsync(script);

            void RunOnce(object s, CoreWebView2NavigationCompletedEventArgs e)
            {
                Core.RemoveScriptToExecuteOnDocumentCreated(symbol);
                Core.NavigationCompleted -= RunOnce;
            }

            Core.NavigationCompleted += RunOnce;
        }

        private async Task ExposeLegacyHostObject(string name, IHtmlBridge bridge)
        {
            // Inside the lock: for example, exposing bridge A as "x" twice makes the second call
            // return early, and then exposing bridge B as "y" removes host object "x" and A's
            // scripts before adding "y".
            await _bridgeSemaphore.WithLockAsync(async () =>
            {
                // Only the bridge reference is compared, so the same live bridge under a different
                // name also returns early.
                if (_bridgeData.HasValue(val => val.HasSameBridge(bridge)))
                {
                    return;
                }

                _bridgeData.MatchSome(data =>
                {
                    Core.RemoveHostObjectFromScript(data.Name);
                    data.OnCreatedScriptIds.ForEach(Core.RemoveScriptToExecuteOnDocumentCreated);
                });

                // The generated adapter script is followed by the bridge's own initialization
                // script, and both run as one document-created script.
                string script = _javaScriptHostAdapter.Generate(bridge, name)
                                + bridge.GetInitializationScript(name);

                // The host object is added before the script is registered, so the script on new
                // documents can already reach it.
                Core.AddHostObjectToScript(name, bridge);

                // The bridge is held weakly, so remembering it does not keep it alive; once it has
                // been collected, the next exposure counts as a new bridge.
                HostObjectInitializationData data = new(name,
                                                        new WeakReference(bridge),
                                                        await Core.AddScriptToExecuteOnDocumentCreatedAsync(script));

                _bridgeData = data;

                _logger.Debug("Exposed a legacy host object {Name}", name);
            });
        }

        /// <summary>
        /// Maps each listed status to the enum member with the same name; any other value throws a
        /// plain Exception inside the NavigationCompleted handler.
        /// </summary>
        private WebErrorStatus TranslateWebErrorStatus(CoreWebView2WebErrorStatus errorStatus)
        {
            switch (errorStatus)
            {
                case CoreWebView2WebErrorStatus.Unknown: return WebErrorStatus.Unknown;
                case CoreWebView2WebErrorStatus.CertificateCommonNameIsIncorrect:
                    return WebErrorStatus.CertificateCommonNameIsIncorrect;

                case CoreWebView2WebErrorStatus.CertificateExpired: return WebErrorStatus.CertificateExpired;

                case CoreWebView2WebErrorStatus.ClientCertificateContainsErrors:
                    return WebErrorStatus.ClientCertificateContainsErrors;

                case CoreWebView2WebErrorStatus.CertificateRevoked: return WebErrorStatus.CertificateRevoked;
                case CoreWebView2WebErrorStatus.CertificateIsInvalid: return WebErrorStatus.CertificateIsInvalid;
                case CoreWebView2WebErrorStatus.ServerUnreachable: return WebErrorStatus.ServerUnreachable;
                case CoreWebView2WebErrorStatus.Timeout: return WebErrorStatus.Timeout;
                case CoreWebView2WebErrorStatus.ErrorHttpInvalidServerResponse:
                    return WebErrorStatus.ErrorHttpInvalidServerResponse;

                case CoreWebView2WebErrorStatus.ConnectionAborted: return WebErrorStatus.ConnectionAborted;
                case CoreWebView2WebErrorStatus.ConnectionReset: return WebErrorStatus.ConnectionReset;
                case CoreWebView2WebErrorStatus.Disconnected: return WebErrorStatus.Disconnected;
                case CoreWebView2WebErrorStatus.CannotConnect: return WebErrorStatus.CannotConnect;
                case CoreWebView2WebErrorStatus.HostNameNotResolved: return WebErrorStatus.HostNameNotResolved;
                case CoreWebView2WebErrorStatus.OperationCanceled: return WebErrorStatus.OperationCanceled;
                case CoreWebView2WebErrorStatus.RedirectFailed: return WebErrorStatus.RedirectFailed;
                case CoreWebView2WebErrorStatus.UnexpectedError: return WebErrorStatus.UnexpectedError;

                default: throw new Exception("Unknown web error status provided.");
            }
        }

        /// <summary>
        /// Serves intercepted requests from an IWebContent by handling the owning browser's
        /// translated WebResourceRequested event rather than the core's raw one.
        /// </summary>
        private sealed class WebResourceRequestInterceptor : IDisposable
        {
            private readonly IDisposable _subscription;
            private readonly ILogger _logger = LoggerFactory.GetLogger<WebResourceRequestInterceptor>();
            private IWebContent _content;

            public WebResourceRequestInterceptor(IEmbeddedBrowser browser, IWebContent content)
            {
                _content = content;

                // Dispose runs the stored unsubscribe, so a disposed interceptor stops answering
                // requests.
                browser.WebResourceRequested += LoadContent;
                _subscription = Disposable.Create(() => { browser.WebResourceRequested -= LoadContent; });
            }

            /// <summary>
            /// Requests after this call are served from the new content; the subscription stays
            /// unchanged.
            /// </summary>
            public void ReplaceContent(IWebContent content)
            {
                _content = content;
            }

            public void Dispose()
            {
                _subscription.Dispose();
            }

            private void LoadContent(object sender, WebResourceRequestedEventArgs e)
            {
                try
                {
                    // The lookup uses the request's URI; any exception it throws goes to the catch
                    // below.
                    Maybe<byte[]> content = _content.Get(e.Request.Uri);

                    // A missing media resource is left unanswered so the request falls through to
                    // normal loading, while any other missing resource is answered with NotFound.
                    if (!content.HasValue()
                        && e.WebResourceContext == WebResourceContext.Media)
                    {
                        return;
                    }

                    // Found bytes become an OK response, and a missing non-media resource becomes
                    // NotFound.
                    e.Response = content.Match(WebResourceResponse.CreateOkResponse,
                                               () => WebResourceResponse.NotFound);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Encountered unexpected exception when intercepting browser's resource request");

                    // A failing content source turns into an InternalError response rather than an
                    // exception inside the WebView2 event.
                    e.Response = WebResourceResponse.InternalError;
                }
            }
        }

        /// <summary>
        /// Remembers what one legacy exposure added to the core, so the next exposure of a
        /// different bridge can remove the host object by name and each document-created script by
        /// id.
        /// </summary>
        private sealed class HostObjectInitializationData
        {
            private readonly WeakReference _bridgeRef;

            public HostObjectInitializationData(string name,
                                                WeakReference bridgeRef,
                                                params ScriptId[] onCreatedScriptIds)
            {
                Name = name;
                _bridgeRef = bridgeRef;
                // The params array is copied into a new list.
                OnCreatedScriptIds = onCreatedScriptIds.ToList();
            }

            public string Name { get; }
            public List<ScriptId> OnCreatedScriptIds { get; }

            public bool HasSameBridge(IHtmlBridge bridge)
            {
                // A bridge that has been collected never matches, and a live one matches only by
                // reference identity.
                return _bridgeRef.IsAlive && ReferenceEquals(_bridgeRef.Target, bridge);
            }
        }
    }
}
