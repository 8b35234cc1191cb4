using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Prism.Ioc;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// Hosts an embedded (WebView2) browser from the container. The browser is created and
    /// initialized on the first EnsureInitialized call, which later calls share; when its main
    /// process fails it is disposed, BrowserProcessFailed is raised and the next call creates a
    /// new one.
    /// </summary>
    public partial class EmbeddedBrowserControl : UserControl
    {
        private Task<Maybe<IEmbeddedBrowser>> _initialization;

        public EmbeddedBrowserControl()
        {
            InitializeComponent();
        }

        public event EventHandler BrowserProcessFailed;

        /// <summary>
        /// False for a control that is not to host the WebView2 browser; it is then never
        /// initialized.
        /// </summary>
        public bool IsWebView2 { get; set; } = true;

        public IEmbeddedBrowser EmbeddedBrowser { get; private set; }

        /// <summary>
        /// Runs on the UI thread. A failed initialization throws, and the next call tries again.
        /// </summary>
        public Task<Maybe<IEmbeddedBrowser>> EnsureInitialized()
        {
            if (!IsWebView2)
            {
                return Task.FromResult<Maybe<IEmbeddedBrowser>>(Maybe.None);
            }

            return _initialization ??= InitializeAsync();
        }

        private async Task<Maybe<IEmbeddedBrowser>> InitializeAsync()
        {
            var browser = ContainerLocator.Container.Resolve<IEmbeddedBrowser>();
            EmbeddedBrowser = browser;
            try
            {
                await browser.Initialize(BrowserPresenter);
            }
            catch
            {
                Reset(browser);
                throw;
            }

            browser.MainProcessFailed += OnMainProcessFailed;
            return Maybe.Some(browser);
        }

        private void OnMainProcessFailed(object sender, EventArgs e)
        {
            var browser = (IEmbeddedBrowser)sender;
            browser.MainProcessFailed -= OnMainProcessFailed;
            Dispatcher.Invoke(() => Reset(browser));
            BrowserProcessFailed?.Invoke(this, EventArgs.Empty);
        }

        private void Reset(IEmbeddedBrowser browser)
        {
            if (EmbeddedBrowser == browser)
            {
                EmbeddedBrowser = null;
                _initialization = null;
            }

            browser.Dispose();
        }
    }
}
