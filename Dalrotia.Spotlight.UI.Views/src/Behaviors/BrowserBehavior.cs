/*
 * Keeps an embedded browser control navigated to the Url of the bound ContentHost and forwards its
 * navigation events to the content's EventsHandler. Two subjects drive it: URL pushes and
 * browser-ready signals are combined, each combination awaits one shared initialization task, and
 * Switch drops superseded results before Navigate runs. Initialization runs on a thread-pool
 * thread, calls EnsureInitialized on the dispatcher, wires navigation events and installs the
 * scripting bridge. ResetInitialization cancels that work and clears the cached task, so the next
 * signal starts over. Unload, detach, replacing the content host, a scripting-object change and a
 * browser process failure all reset it.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Views.UserControls;
using Microsoft.Xaml.Behaviors;
using Prism.Ioc;
using Serilog;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    public sealed class BrowserBehavior : Behavior<EmbeddedBrowserControl>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Changes go through OnContentHostChanged, which moves the PropertyChanged subscription
        /// from the old content to the new one.
        /// </summary>
        public static readonly DependencyProperty ContentHostProperty =
            DependencyProperty.Register(
                "ContentHost",
                typeof(IEmbeddedBrowserContent),
                typeof(BrowserBehavior),
                new PropertyMetadata(OnContentHostChanged));

        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger;
        private readonly CompositeDisposable _disposable;
        /// <summary>
        /// Carries the URL to show; NonNull filters out null pushes before they reach
        /// CombineLatest.
        /// </summary>
        private readonly Subject<Uri> _navigateFeed;
        /// <summary>
        /// Signals that the browser should be (re)initialized; CombineLatest emits only after this
        /// and _navigateFeed have each produced at least one value.
        /// </summary>
        private readonly Subject<Unit> _browserFeed;
        /// <summary>
        /// Guards _browserInitializationSource and _cancellationTokenSource, which the UI thread
        /// and thread-pool initialization both touch.
        /// </summary>
        private readonly object _locker;
        /// <summary>
        /// Last URL handed to the browser; Navigate skips repeats, a matching NavigationCompleted
        /// clears it, and ResetInitialization clears it so the same URL loads again after a reset.
        /// </summary>
        private Uri? _currentUri;
        /// <summary>
        /// While non-null, InitializeAsync returns this cached task, so concurrent callers share
        /// one initialization.
        /// </summary>
        private TaskCompletionSource<Maybe<IEmbeddedBrowser>>? _browserInitializationSource;
        /// <summary>
        /// Replaced on each new initialization and cancelled by ResetInitialization.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Parameterless constructor used from XAML; it resolves ITaskRunner from the Prism
        /// container.
        /// </summary>
        public BrowserBehavior()
            : this(ContainerLocator.Container.Resolve<ITaskRunner>())
        {
        }

        public BrowserBehavior(ITaskRunner taskRunner)
        {
            _logger = LoggerFactory.GetLogger<BrowserBehavior>();
            _navigateFeed = new Subject<Uri>();
            _browserFeed = new Subject<Unit>();
            _locker = new object();
            _cancellationTokenSource = new CancellationTokenSource();

            _taskRunner = taskRunner;
            // Each (url, signal) pair from CombineLatest awaits TryInitializeAsync, drops None
            // results and pairs the browser with the URL. Switch keeps only the newest pair's
            // inner observable, so if Url A and then B arrive during initialization, only B is
            // navigated.
            _disposable = new CompositeDisposable(
                _cancellationTokenSource,
                _navigateFeed,
                _browserFeed,
                _navigateFeed.NonNull()
                           .CombineLatest(_browserFeed)
                           .Select(pair =>
                                       Observable
                                           .FromAsync(TryInitializeAsync)
                                           .Where(maybe => maybe.HasValue())
                                           .Select(maybe => (browser: maybe.ValueOrDefault()!, pair.First)))
                           .Switch()
                           .Subscribe(pair => Navigate(pair.browser, pair.First)));
        }

        #endregion

        #region Properties

        public IEmbeddedBrowserContent? ContentHost
        {
            get => (IEmbeddedBrowserContent?)GetValue(ContentHostProperty);
            set => SetValue(ContentHostProperty, value);
        }

        /// <summary>
        /// Null until the behavior is attached.
        /// </summary>
        private IEmbeddedBrowser? Browser
            => AssociatedObject?.EmbeddedBrowser;

        #endregion

        #region Public methods

        public void Dispose()
        {
            _disposable.Dispose();
        }

        #endregion

        #region Behavior methods

        protected override void OnAttached()
        {
            // Controls not backed by WebView2 get no handlers, so the behavior stays inert for
            // them.
            if (!AssociatedObject.IsWebView2)
            {
                return;
            }

            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
            AssociatedObject.BrowserProcessFailed += OnBrowserProcessFailed;
        }

        protected override void OnDetaching()
        {
            // Runs before the handlers are removed, so browser events are unhooked while
            // AssociatedObject is still available.
            ResetInitialization();

            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;
            AssociatedObject.BrowserProcessFailed -= OnBrowserProcessFailed;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// After the reset, the new signal combines with the last URL already in _navigateFeed.
        /// Because _currentUri was cleared, Navigate loads that page again in the fresh browser.
        /// </summary>
        private void Reinitialize()
        {
            ResetInitialization();
            _browserFeed.OnNext(Unit.Default);
        }

        /// <summary>
        /// A reset cancels the cached task, and that cancellation becomes None here, so the
        /// pipeline filters it out instead of the stream faulting.
        /// </summary>
        private async Task<Maybe<IEmbeddedBrowser>> TryInitializeAsync()
        {
            try
            {
                return await InitializeAsync();
            }
            catch (OperationCanceledException)
            {
                return Maybe.None;
            }
        }

        /// <summary>
        /// Under the lock, either returns the in-flight task or disposes and replaces the token
        /// source, starts the work on the thread pool and caches the new completion source.
        /// </summary>
        private Task<Maybe<IEmbeddedBrowser>> InitializeAsync()
        {
            TaskCompletionSource<Maybe<IEmbeddedBrowser>> tcs;

            lock (_locker)
            {
                if (_browserInitializationSource != null)
                {
                    return _browserInitializationSource.Task;
                }

                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                tcs = new TaskCompletionSource<Maybe<IEmbeddedBrowser>>();
                _taskRunner.StartOnThreadPoolThread(async () =>
                                                    {
                                                        var maybeBrowser =
                                                            await InitializeInternalAsync(_cancellationTokenSource.Token);

                                                        // TrySetResult because ResetInitialization may
                                                        // already have cancelled tcs, in which case this
                                                        // result is dropped.
                                                        tcs.TrySetResult(maybeBrowser);
                                                    });

                _browserInitializationSource = tcs;
            }

            return tcs.Task;
        }

        private async Task<Maybe<IEmbeddedBrowser>> InitializeInternalAsync(CancellationToken cancellation)
        {
            try
            {
                // EnsureInitialized must run on the UI thread, so the thread-pool work marshals it
                // through Dispatcher.Invoke.
                var maybeBrowser = await _taskRunner.RunOnThreadPoolThread(
                                    () => Dispatcher.Invoke(() => AssociatedObject.EnsureInitialized()),
                                    cancellation);

                await maybeBrowser.Match(async browser =>
                                         {
                                             // Removing the handlers first means repeated
                                             // initialization of the same browser leaves exactly
                                             // one subscription to each event.
                                             UnsubscribeBrowserEvents(browser);

                                             if (cancellation.IsCancellationRequested)
                                             {
                                                 return;
                                             }

                                             browser.NavigationStarting += OnNavigationStarting;
                                             browser.SourceChanged += OnSourceChanged;
                                             browser.NavigationCompleted += OnNavigationCompleted;

                                             await SetObjectForScriptingAsync(browser, cancellation);
                                         },
                                         static () => Task.FromResult(Maybe.None));

                // A browser that initialized successfully is still discarded if a reset cancelled
                // the token meanwhile.
                return cancellation.IsCancellationRequested
                    ? (Maybe<IEmbeddedBrowser>)Maybe.None
                    : maybeBrowser;
            }
            catch (OperationCanceledException)
            {
                return Maybe.None;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to initialize");

                return Maybe.None;
            }
        }

        private void UnsubscribeBrowserEvents(IWebHost? browser)
        {
            if (browser is null)
            {
                return;
            }

            browser.NavigationStarting -= OnNavigationStarting;
            browser.SourceChanged -= OnSourceChanged;
            browser.NavigationCompleted -= OnNavigationCompleted;
        }

        private void OnBrowserProcessFailed(object? sender, EventArgs e)
        {
            Reinitialize();
        }

        /// <summary>
        /// Marshalled to the dispatcher so it can read Browser safely. Cancelling the cached task
        /// makes awaiting callers return None, and clearing both fields lets the next
        /// initialization and navigation start fresh.
        /// </summary>
        private void ResetInitialization()
        {
            Dispatcher.Invoke(
                () =>
                {
                    UnsubscribeBrowserEvents(Browser);

                    lock (_locker)
                    {
                        _cancellationTokenSource.SafeCancel();
                        _browserInitializationSource?.TrySetCanceled();
                        _browserInitializationSource = null;
                        _currentUri = null;
                    }
                });
        }

        #endregion

        #region Event handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _browserFeed.OnNext(Unit.Default);
            // A null Url is pushed here and then filtered out by NonNull.
            _navigateFeed.OnNext(ContentHost?.Url!);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ResetInitialization();
        }

        /// <summary>
        /// Old content is marked not rendered, unsubscribed and reset. New content is subscribed,
        /// and if the behavior is attached, initialization is started early; the task is cached, so
        /// the pipeline's next call reuses it.
        /// </summary>
        private static void OnContentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not BrowserBehavior behavior)
            {
                return;
            }

            if (e.OldValue is IEmbeddedBrowserContent oldContent)
            {
                oldContent.IsContentRendered = false;
                oldContent.PropertyChanged -= behavior.OnContentHostPropertyChangedAsync;
                behavior.ResetInitialization();
            }

            if (e.NewValue is IEmbeddedBrowserContent newContent)
            {
                newContent.PropertyChanged += behavior.OnContentHostPropertyChangedAsync;

                if (behavior.AssociatedObject is not null)
                {
                    behavior.TryInitializeAsync();
                }
            }
        }

        /// <summary>
        /// A new scripting object needs a full reinitialization to install the bridge; a Url change
        /// is pushed on the dispatcher.
        /// </summary>
        private void OnContentHostPropertyChangedAsync(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IEmbeddedBrowserContent.ObjectForScripting):
                    Reinitialize();
                    break;
                case nameof(IEmbeddedBrowserContent.Url):
                    Dispatcher.Invoke(() => _navigateFeed.OnNext(ContentHost?.Url!));
                    break;
            }
        }

        private void OnNavigationStarting(object? sender, NavigationStartingEventArgs e)
        {
            // With no EventsHandler the navigation is allowed; a disallowed URL cancels it.
            if (ContentHost.EventsHandler?.IsUrlAllowed(e.Uri.ToString()) ?? true)
            {
                ContentHost.EventsHandler?.OnNavigating(e.Uri);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void OnSourceChanged(object? sender, Uri e)
        {
            ContentHost.EventsHandler?.OnNavigated(e);
        }

        private void OnNavigationCompleted(object? sender, NavigationCompletedEventArgs e)
        {
            // The match tells this behavior's own Navigate request apart from navigations started
            // elsewhere.
            var isUriMatching = e.Uri == _currentUri;

            if (isUriMatching)
            {
                _currentUri = null;
            }

            // A cancelled navigation that this behavior did not request is ignored. If the
            // requested URL A completes as OperationCanceled, the match clears _currentUri and A
            // is reported through OnNavigateError with the status as an int.
            if (e.ErrorStatus == WebErrorStatus.OperationCanceled && !isUriMatching)
            {
                return;
            }

            if (e.ErrorStatus != WebErrorStatus.Ok)
            {
                ContentHost.EventsHandler?.OnNavigateError(e.Uri, (int)e.ErrorStatus);
                return;
            }

            // Only a successful completion marks the content rendered, notifies the handler with
            // an empty WebDocument and refreshes the display.
            ContentHost!.IsContentRendered = true;
            ContentHost.EventsHandler?.OnDocumentComplete(e.Uri, default, new WebDocument());
            Browser!.RefreshDisplay();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Reads ObjectForScripting on the UI thread and registers it under the script name
        /// "external", unless there is no bridge or the token is cancelled.
        /// </summary>
        private async Task SetObjectForScriptingAsync(
            IWebHost browser,
            CancellationToken cancellationToken)
        {
            var htmlBridge = Dispatcher.Invoke(() => ContentHost?.ObjectForScripting);

            if (htmlBridge is not null && !cancellationToken.IsCancellationRequested)
            {
                await browser.SetLegacyScriptsHostAsync("external", htmlBridge);
            }
        }

        /// <summary>
        /// An equal URL is skipped. CompareExchange lets only one caller that saw oldUri claim the
        /// slot and navigate; a concurrent caller loses and returns.
        /// </summary>
        private void Navigate(IEmbeddedBrowser browser, Uri uri)
        {
            var oldUri = _currentUri;

            if (oldUri == uri)
            {
                return;
            }

            if (Interlocked.CompareExchange(ref _currentUri, uri, oldUri) != oldUri)
            {
                return;
            }

            browser.Navigate(uri);
        }

        #endregion
    }
}
