using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.WinApi;

namespace Dalrotia.Spotlight.UI.Views
{
    public sealed partial class AppWindow : WindowBase, IDisposable
    {
        private readonly IWindowApiFacade _winApi;
        private readonly TaskScheduler _uiScheduler;
        private static readonly TimeSpan AntiFlickerDelay = TimeSpan.FromMilliseconds(100);
        private const double MinUiWidth = 960;
        private const double MinUiHeight = 640;

        private readonly SingleAssignmentDisposable _subscription = new SingleAssignmentDisposable();
        private bool _isShuttingDown;

        /// <summary>
        /// Built while the application may still be hidden; in that case the window stays
        /// zero-sized and hidden until the state feed reports Normal, otherwise it is
        /// activated on load.
        /// </summary>
        public AppWindow(IApplicationStateFeed stateFeed, IWindowApiFacade winApi)
        {
            _winApi = winApi;
            InitializeComponent();
                
            if (stateFeed.CurrentState == ApplicationState.Hidden)
            {
                MakeHidden();

                // Captured here so the delayed show in MakeVisible runs back on this UI thread
                // rather than on a thread-pool thread.
                _uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                
                // Take(1) makes MakeVisible run at most once; ObserveOn marshals it onto the UI
                // context because the feed may raise on another thread.
                _subscription.Disposable = stateFeed
                    .Where(x => x == ApplicationState.Normal)
                    .Take(1)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(_ => MakeVisible());
                
                // Loaded would otherwise show the zero-sized window, so it is hidden again right
                // after loading.
                Loaded += Hide;
            }
            else
            {
                Loaded += Activate;
            }
        }

        /// <summary>
        /// Disposing the subscription before Initialized arrives means the window is never made
        /// visible.
        /// </summary>
        public void Dispose() => _subscription.Dispose();

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The second Close, issued after backend shutdown completes, passes straight through
            // because the flag is already set; without a shell view model the close proceeds
            // normally.
            if (_isShuttingDown || !(DataContext is Core.Ui.Shell.IShellViewModel vm))
            {
                return;
            }
            _isShuttingDown = true;
            // Cancelling keeps the window alive until the shell view model's shutdown observable
            // emits.
            e.Cancel = true;

            //
            // When this window is closed, we need to delegate to the backend
            // to perform appropriate shutdown activities. However, the window
            // may not be closed until they are complete. This means that some
            // ViewModels which are used to show content in this window will
            // still be alive and connected and getting their properties
            // changed.
            //
            // If/when these ViewModels call UpdateBindings that will eventually
            // call Dispatcher.BeginInvoke, which will bubble back up to the Dispatchers
            // in the backend, which are in the process of shutting down, causing
            // unhandled exceptions.
            //
            // We bridge this gap by hooking onto the shutdown pipeline, and only
            // closing the window after the backend has confirmation they've completed
            // their shutdown activities.
            
            vm.Shutdown().SubscribeUntilValueEmitted(Close);
        }

        /// <summary>
        /// A zero minimum is needed first, otherwise MinWidth and MinHeight would keep the zero
        /// Width and Height from applying.
        /// </summary>
        private void MakeHidden()
        {
            MinWidth = 0;
            MinHeight = 0;
            Width = 0;
            Height = 0;
            ShowInTaskbar = false;
            ShowActivated = false;
        }

        private void MakeVisible()
        {
            // A positive MinWidth means the window was already made visible, so a repeat call is
            // ignored.
            if (MinWidth > 0)
            {
                return;
            }
            
            MinWidth = MinUiWidth;
            MinHeight = MinUiHeight;
            Width = MinUiWidth;
            Height = MinUiHeight;
            ShowInTaskbar = true;
            ShowActivated = true;
            // Shifts by half the new size, 960/2 and 640/2, so a window that was zero-sized at
            // Left,Top ends up centred on that point.
            Left -= 480;
            Top -= 320;

            //
            // 'Make visible' is called before the main UI is loaded so that we
            // can properly render based on the updated set of parameters, such
            // as positioning, size and taskbar visibility. But if we make the
            // window immediately visible, the user will have to wait to see
            // the main UI load. We delay the visibility change slightly to
            // prevent flashing/flickering in the application startup process.
            //
            
            Task.Delay(AntiFlickerDelay).ContinueWith(
                _ =>
                {
                    Visibility = Visibility.Visible;
                    _winApi.ActivateWindow(this);
                },
                _uiScheduler);
        }

        /// <summary>
        /// Runs once, then detaches so later Loaded events leave visibility alone.
        /// </summary>
        private void Hide(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            Loaded -= Hide;
        }

        /// <summary>
        /// Runs once, then detaches.
        /// </summary>
        private void Activate(object sender, RoutedEventArgs e)
        {
            _winApi.ActivateWindow(this);
            Loaded -= Activate;
        }
    }

    internal static class ObservableExtensions
    {
        /// <summary>
        /// Static root keeps each subscription reachable until its first value arrives, so it is
        /// not collected while the window waits.
        /// </summary>
        private static readonly CompositeDisposable Roots = new CompositeDisposable();

        public static void SubscribeUntilValueEmitted<T>(this IObservable<T> observable, Action action)
        {
            //
            // We don't need or want reference tracking - instead, when the observable emits a value,
            // just remove it from the global root tracking collection
            //

            var subscription = new SerialDisposable();

            subscription.Disposable = observable.Subscribe(
                _ =>
                {
                    // Only the first emitted value removes the subscription; an observable that
                    // never emits stays rooted for the process lifetime.
                    action();
                    Roots.Remove(subscription);
                });

            Roots.Add(subscription);
        }
    }
}
