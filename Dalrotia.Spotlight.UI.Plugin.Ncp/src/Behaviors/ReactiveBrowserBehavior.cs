/*
 * Attaches to an embedded browser control and, once the control has loaded and its browser is
 * initialized, drives an IMessageContentHost through setup and then display. The host arrives
 * through a dependency property and is pushed into a one-item replay subject, so a host set before
 * or after loading is still seen. On each Loaded event the pipeline awaits initialization, returns
 * to the captured context, runs SetupAsync for the first available host, and then calls
 * ShowContentAsync for that host and for every host set later. Detaching disposes the subscription
 * and the subject, and hosts set after that are ignored.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Content;
using Dalrotia.Spotlight.UI.Views.UserControls;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Behaviors
{
    public sealed class ReactiveBrowserBehavior : Behavior<EmbeddedBrowserControl>, IDisposable
    {
        public static readonly DependencyProperty ContentHostProperty = DependencyProperty.Register(
            "ContentHost", typeof(IMessageContentHost), typeof(ReactiveBrowserBehavior),
            new PropertyMetadata(OnContentHostChanged));

        /// <summary>
        /// A buffer of one replays the latest host to each new subscriber, so a host set before
        /// Loaded fires is not lost and CombineLatest starts with the current host.
        /// </summary>
        private readonly ReplaySubject<IMessageContentHost> _contentHostFeed = new ReplaySubject<IMessageContentHost>(1);
        
        /// <summary>
        /// Holds the one pipeline built in OnAttached. Its IsDisposed flag tells SetContentHost
        /// whether the subject may still be used.
        /// </summary>
        private readonly SingleAssignmentDisposable _subscription = new SingleAssignmentDisposable();
        
        public IMessageContentHost ContentHost
        {
            get => (IMessageContentHost) GetValue(ContentHostProperty);
            set => SetValue(ContentHostProperty, value);
        }

        private IEmbeddedBrowser Browser => AssociatedObject.EmbeddedBrowser;

        public void Dispose()
        {
            _subscription.Dispose();
            _contentHostFeed.Dispose();
        }

        protected override void OnAttached()
        {
            IObservable<Unit> loadedFeed = Observable
                .FromEventPattern<RoutedEventArgs>(AssociatedObject, "Loaded")
                .Select(_ => Unit.Default);

            // Captured at attach time so that ObserveOn brings the browser access and the host
            // calls back onto the attaching thread's context.
            SynchronizationContext synchronizationContext = SynchronizationContext.Current;

            // Each Switch drops the previous inner sequence, so a newer Loaded event abandons an
            // unfinished initialization or setup. Setup runs only for the first host taken, while
            // later hosts only trigger ShowContentAsync through CombineLatest.
            _subscription.Disposable = loadedFeed
                .Select(_ => AssociatedObject.EnsureInitialized().ToObservable())
                .Switch()
                .ObserveOn(synchronizationContext)
                .Select(_ => Browser)
                .Select(browser => _contentHostFeed
                    .Take(1)
                    .SelectMany(host => host.SetupAsync(browser).ToObservable())
                    .Select(_ => browser))
                .Switch()
                .CombineLatest(_contentHostFeed, (browser, host) => (browser, host))
                .Subscribe(x => x.host.ShowContentAsync(x.browser));
        }

        protected override void OnDetaching()
        {
            Dispose();
        }

        private static void OnContentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value, such as a cleared property, is not forwarded.
            if (d is ReactiveBrowserBehavior behavior && e.NewValue is IMessageContentHost host)
            {
                behavior.SetContentHost(host);
            }
        }

        private void SetContentHost(IMessageContentHost host)
        {
            // The subscription is disposed before the subject, so this check stops OnNext on a
            // disposed ReplaySubject, which would throw.
            if (_subscription.IsDisposed)
            {
                return;
            }
            
            _contentHostFeed.OnNext(host);
        }
    }
}
