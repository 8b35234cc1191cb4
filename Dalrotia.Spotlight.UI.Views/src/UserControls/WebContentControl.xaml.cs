/*
 * Hosts an embedded web browser inside a WPF container control and drives it from dependency
 * properties that are usually bound to a view model exposing a URL, scripting object, event
 * handler and DI container. Setting the URL enforces TLS 1.2 or above and navigates; the TLS
 * configuration is restored when the document completes or navigation fails for a non-about URL.
 * After each document load an HTML event sink is reattached to the DOM so zoom shortcuts and
 * Ctrl+wheel can be cancelled, link tracking toggled and the context menu gated. Navigation, error
 * and completion events are forwarded to the bound events handler.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.Views.Web;
using DryIoc;
using Prism.Ioc;
using Prism.Regions;
using Serilog;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// Interaction logic for WebContentControl.xaml
    /// </summary>
    public partial class WebContentControl : ContainerControl, IDisposable
    {
        #region Members

        /// <summary>
        /// Resolved from the DI container when that is set; stays null until then, so new-window
        /// links are ignored before a container arrives.
        /// </summary>
        private IDefaultBrowserLauncher _defaultBrowserLauncher;

        private static readonly Uri BlankUri = new Uri("about:blank");

        private IHtmlEvents _events;
        private WebBrowserHostUIHandler _wbHandler;

        /// <summary>
        /// Read once per process; a DWORD of 1 under "DebugUrl" turns off script error suppression,
        /// and any other value, a missing value or a read failure keeps errors suppressed.
        /// </summary>
        private static readonly bool DebugMode = ReadInteger(ProductDefinitions.RegKey, "DebugUrl", 0) == 1;
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(WebContentControl));
        /// <summary>
        /// Resolved from the container locator when the type is first initialized, so the container
        /// must already be built before any instance is created.
        /// </summary>
        private static readonly ISecurityProtocolsServiceClient SecurityProtocolClient = ContainerLocator.Container.Resolve<ISecurityProtocolsServiceClient>();

        #endregion

        #region Dependency properties

        /// <summary>
        /// The default value is about:blank, so assigning about:blank again does not raise the
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(Uri), typeof(WebContentControl),
                new PropertyMetadata(new Uri("about:blank"), ChangedUrl));

        public Uri Url
        {
            get => (Uri)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public static readonly DependencyProperty ObjectForScriptingProperty =
            DependencyProperty.Register("ObjectForScripting", typeof(object), typeof(WebContentControl),
                new PropertyMetadata(null, ChangedObjectForScripting));

        /// <summary>
        /// Reads and writes the browser directly rather than the dependency property, so the bound
        /// value reaches the browser only through the change callback.
        /// </summary>
        public object ObjectForScripting
        {
            get => _webBrowser.ObjectForScripting;
            set => _webBrowser.ObjectForScripting = value;
        }

        public static readonly DependencyProperty EventsHandlerProperty =
            DependencyProperty.Register("EventsHandler", typeof(IHtmlEventsHandler), typeof(WebContentControl),
                new PropertyMetadata(null, ChangeEventsHandler));

        public static readonly DependencyProperty ExtendedInteractionModeProperty =
            DependencyProperty.Register("ExtendedInteractionMode", typeof(bool), typeof(WebContentControl),
                new PropertyMetadata(false, ChangedExtendedInteractionMode));

        public static readonly DependencyProperty DiContainerProperty =
            DependencyProperty.Register("DiContainer", typeof(IContainer), typeof(WebContentControl),
                new PropertyMetadata(null, ChangedDiContainer));

        private IContainer _diContainer;

        public IContainer DiContainer
        {
            get => _diContainer;
            // A null container clears both the launcher and the recaptcha helper on the browser.
            set
            {
                _diContainer = value;
                _defaultBrowserLauncher = _diContainer?.Resolve<IDefaultBrowserLauncher>();
                _webBrowser.BrowserLauncher = _defaultBrowserLauncher;
                _webBrowser.Recaptcha = DiContainer?.Resolve<IRecaptcha>();
            }
        }

        public IHtmlEventsHandler EventsHandler { get; set; }

        public bool ExtendedInteractionMode
        {
            get => (bool)GetValue(ExtendedInteractionModeProperty);

            set => SetValue(ExtendedInteractionModeProperty, value);
        }

        #endregion

        #region Constructors and Destructors

        public WebContentControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the browser field is created by the
            // generated XAML code.
            SetupWebBrowser();

            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// There is no finalizer; SuppressFinalize only follows the standard dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Disposes the HTML event sink before the browser so that the sink lets go of the DOM
            // first.
            if (disposing)
            {
                _events?.Dispose();
                _webBrowser?.Dispose();
            }
        }

        #endregion

        #region SecurityProtocolType

        private static void EnforceTls12OrAbove()
        {
            Logger.Verbose("Starting enforcing TLS >= 1.2");
            // Paired with RestoreTlsConfiguration, which runs when the document completes or
            // navigation fails.
            SecurityProtocolClient.EnforceTls12OrAbove();
            Logger.Verbose("Ending enforcing TLS >= 1.2");
        }

        private static void RestoreTlsConfiguration()
        {
            Logger.Verbose("Starting restoring previous TLS configuration");
            // Force is false, so how the restore is carried out is left to the service.
            SecurityProtocolClient.RestoreConfiguration(new SecurityProtocolsRestoreConfigurationArgs { Force = false });
            Logger.Verbose("Ending restoring previous TLS configuration");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Static, so it is shared by every instance of the control: a page shown by one instance
        /// counts as already shown for the others.
        /// </summary>
        private static string _lastShownPage = String.Empty;

        private static int ReadInteger(string keyName, string valueName, int defaultValue)
        {
            try
            {
                // Registry.GetValue returns null when the key is absent and the supplied default
                // when only the value is absent.
                var result = Registry.GetValue(keyName, valueName, defaultValue);

                if (result != null)
                    return Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                // A value that cannot be converted, such as a non-numeric string, lands here and
                // the default is returned.
                Logger.Error(ex, "Reading DWORD registry value failed.");
            }

            return defaultValue;
        }

        private static void ChangedUrl(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }

            var dObj = obj as WebContentControl;

            if (dObj == null)
            {
                return;
            }

            var newUri = args.NewValue as Uri;
            if (newUri == null)
            {
                return;
            }

            // A new URL enforces TLS and navigates; a URL whose string equals the last page shown
            // refreshes the current document instead. For example, if this instance shows page A
            // while another instance last showed A, this instance refreshes whatever it currently
            // holds.
            if (_lastShownPage != newUri.ToString())
            {
                if (!string.IsNullOrEmpty(newUri.ToString()))
                {
                    EnforceTls12OrAbove();
                    dObj._webBrowser.Navigate(newUri);
                }

                // Recorded even when navigation is skipped, so the next assignment of the same
                // string takes the refresh path.
                _lastShownPage = newUri.ToString();

                return;
            }
            dObj._webBrowser.Refresh();
        }

        private static void ChangedObjectForScripting(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var dObj = obj as WebContentControl;
            if (dObj != null)
            {
                dObj.ObjectForScripting = args.NewValue;
            }
        }

        private static void ChangedDiContainer(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var dObj = obj as WebContentControl;
            if (dObj != null)
            {
                dObj.DiContainer = args.NewValue as IContainer;
            }
        }

        private static void ChangeEventsHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var dObj = obj as WebContentControl;
            if (dObj != null)
            {
                dObj.EventsHandler = args.NewValue as IHtmlEventsHandler;
            }
        }

        private static void ChangedExtendedInteractionMode(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var wcc = obj as WebContentControl;
            if (wcc != null)
            {
                wcc.ExtendedInteractionMode = (bool)args.NewValue;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Bindings are created only for a data context that provides web content; any other
            // context leaves the existing bindings as they are.
            if (!(e.NewValue is IWebContentProvider))
            {
                return;
            }

            // Each binding uses the same property name on the data context, and the change
            // callbacks then push the values into the browser.
            this.SetBinding(UrlProperty, "Url");
            this.SetBinding(ObjectForScriptingProperty, "ObjectForScripting");
            this.SetBinding(EventsHandlerProperty, "EventsHandler");
            this.SetBinding(DiContainerProperty, "DiContainer");
        }

        private void SetupWebBrowser()
        {
            // Gives scripts a placeholder object until a real one is bound.
            _webBrowser.ObjectForScripting = new object();
            _webBrowser.ScriptErrorsSuppressed = !DebugMode;
            _webBrowser.CanGoBackChanged += Web_CanGoBackChanged;
            _webBrowser.DocumentCompleted += OnDocumentCompleted;
            _webBrowser.NavigateError += OnNavigateError;
            _webBrowser.Navigated += Web_Navigated;
            _webBrowser.Navigating += Web_Navigating;
            _webBrowser.NewWindow += Web_NewWindow;
            _webBrowser.PreviewKeyDown += Web_PreviewKeyDown;

            // The host UI handler starts with the browser context menu off; in extended mode
            // OnHtmlEvent turns it on per right-click.
            _wbHandler = new WebBrowserHostUIHandler(_webBrowser);
            _wbHandler.Flags |= HostUIFlags.DPI_AWARE;
            _wbHandler.IsWebBrowserContextMenuEnabled = false;
        }

        private void OnIsVisibleChanged(object obj, DependencyPropertyChangedEventArgs args)
        {
            // Only the transition to visible reattaches; the sink is rebuilt only when the
            // document has a body.
            if (obj is WebContentControl wcc && (bool)args.NewValue)
            {
                wcc.ReattachEvents();
            }
        }

        private void OnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Restores TLS for every URL that is not an about page, including a null URL, whose
            // scheme compares as null.
            if (e.Url?.Scheme != "about")
            {
                RestoreTlsConfiguration();
            }

            Logger.Debug("OnDocumentCompleted event, url: {Url}", e.Url);
            // Each completed load replaces the DOM document, so the sink is rebuilt for it before
            // the handler is notified.
            ReattachEvents();

            // The size is null when it could not be measured or either dimension is zero.
            EventsHandler?.OnDocumentComplete(e.Url, TryGetDocumentSize(),
                new WebDocument(_webBrowser.Document));
        }

        private void OnNavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // The string check mirrors the scheme check in OnDocumentCompleted, so about URLs skip
            // the restore here as well.
            if (e.Url?.StartsWith("about:", StringComparison.OrdinalIgnoreCase) != true)
            {
                RestoreTlsConfiguration();
            }

            Logger.Debug("OnNavigateError event, url: {Url}, status code: {StatusCode}", e.Url, e.StatusCode);
            EventsHandler?.OnNavigateError(new Uri(e.Url), e.StatusCode);
        }

        private void ReattachEvents()
        {
            if (_webBrowser.Document != null && _webBrowser.Document.Body != null)
            {
                // The old sink is detached and disposed before the new one is created, so only one
                // sink delivers events to OnHtmlEvent.
                var entry = _events;
                if (entry != null)
                {
                    entry.OnEvent -= OnHtmlEvent;
                    entry.Dispose();
                }

                _events = new IHtmlEvents(_webBrowser.Document.DomDocument);
                _events.OnEvent += OnHtmlEvent;
            }
        }

        private Size? TryGetDocumentSize()
        {
            try
            {
                dynamic document = _webBrowser.Document.DomDocument;
                dynamic body = _webBrowser.Document.Body.DomElement;

                // Takes the larger of the body's scroll size and offset size; for example, a
                // scrollWidth of 800 and an offsetWidth of 1024 give 1024.
                int scrollWidth = Math.Max(body.scrollWidth, document.body.offsetWidth);
                int scrollHeight = Math.Max(body.scrollHeight, document.body.offsetHeight);

                if (scrollWidth > 0 && scrollHeight > 0)
                {
                    return new Size(scrollWidth, scrollHeight);
                }
            }
            catch
            {
            }

            return null;
        }

        private static bool IsZoomKeyboardShortcut(IHTMLEventObj evtObj)
        {
            // True only when Ctrl is held together with one of four specific key codes; every
            // other key, and a null event object, returns false.
            return evtObj != null && (
                evtObj.GetKeyCode() == 109 && evtObj.GetCtrlKey() ||
                evtObj.GetKeyCode() == 107 && evtObj.GetCtrlKey() ||
                evtObj.GetCtrlKey() && evtObj.GetKeyCode() == 187 ||
                evtObj.GetCtrlKey() && evtObj.GetKeyCode() == 189);
        }

        private bool IsContextMenuForSelectedElementEnabled(IHTMLEventObj evtObj)
        {
            var selection = (_webBrowser?.Document?.DomDocument as IHTMLDocument2)
                ?.GetSelection()?.GetType();

            var elementTag = evtObj?.GetSrcElement()?.GetTagName();
            var elementAttribute = evtObj?.GetSrcElement()?.GetAttribute("type")?.ToString();

            // The menu is enabled on a text input, or on any non-image element while the selection
            // type is something other than "None"; an image with nothing selected gives false.
            return (elementTag == "INPUT" && elementAttribute == "text") || elementTag != "IMG" && selection != "None";
        }

        private bool OnHtmlEvent(string eventName, IHTMLEventObj evtObj)
        {
            switch (eventName)
            {
                case "onkeydown":
                    if (IsZoomKeyboardShortcut(evtObj))
                    {
                        // Cancelling the bubble and setting the return value to false stops the
                        // page from acting on the key, and returning false reports the event as
                        // handled.
                        evtObj.SetCancelBubble(true);
                        evtObj.SetReturnValue(false);
                        return false;
                    }
                    break;
                case "onmousewheel":
                    // Ctrl with the mouse wheel is blocked the same way, while a plain wheel
                    // scroll passes through.
                    if (evtObj.GetCtrlKey())
                    {
                        evtObj.SetCancelBubble(true);
                        evtObj.SetReturnValue(false);
                        return false;
                    }
                    break;
                case "onmouseover":
                    if (RecaptchaLinksHandler.IsAttachable(evtObj?.GetToElement()))
                    {
                        // Tracking is switched on when the pointer enters an element the recaptcha
                        // handler can attach to, and switched off when it leaves one.
                        _webBrowser.TrackRecaptchaLinks = true;
                    }
                    break;
                case "onmouseout":
                    if (RecaptchaLinksHandler.IsAttachable(evtObj?.GetFromElement()))
                    {
                        _webBrowser.TrackRecaptchaLinks = false;
                    }
                    break;
                case "oncontextmenu":
                    if (ExtendedInteractionMode)
                        _wbHandler.IsWebBrowserContextMenuEnabled = IsContextMenuForSelectedElementEnabled(evtObj);
                    break;
            }

            // All other events, and the cases that were not cancelled, return true so the page
            // handles them normally.
            return true;
        }

        #endregion

        #region Web browser event handlers

        private void Web_CanGoBackChanged(object sender, EventArgs e)
        {
        }

        private void Web_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            Logger.Debug("Web_Navigated event, url: {Url}", e.Url);

            SetBackgroundColor(e.Url);

            if (!ExtendedInteractionMode)
            {
                // Text selection stays possible only in extended mode.
                DisableSelection();
            }

            EventsHandler?.OnNavigated(e.Url);
        }

        private void SetBackgroundColor(Uri newUri)
        {
            // Uri equality compares values, so any about:blank URI matches.
            if (newUri == BlankUri)
            {
                if (Background is SolidColorBrush brush)
                {
                    // BackColor is a struct, so this test in practice only guards against a null
                    // browser or document.
                    if (_webBrowser?.Document?.BackColor != null)
                    {
                        // Copies the brush's ARGB channels so the blank page matches the control's
                        // WPF background.
                        _webBrowser.Document.BackColor = System.Drawing.Color.FromArgb(
                            brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
                    }
                }
            }
        }

        private void Web_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.Alt && e.KeyCode == System.Windows.Forms.Keys.F4)
            {
                // Lets Alt+F4 pressed inside the page close the application's main window.
                Application.Current?.MainWindow?.Close();
            }
        }

        private void Web_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Pop-up windows are always cancelled; at most the link is handed to the default
            // browser.
            e.Cancel = true;

            if (_webBrowser.Document != null)
            {
                var element = _webBrowser.Document.ActiveElement;
                if (element != null)
                {
                    // The link is taken from the currently focused element, so a pop-up opened by
                    // script with no focused link opens nothing.
                    var url = element.GetAttribute("href");
                    // If the active element has no usable href, nothing is opened.
                    if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                        _defaultBrowserLauncher?.Open(uri);
                }
            }
        }

        private void Web_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            Logger.Debug("Web_Navigating event, url: {Url}, frame: {Frame}", e.Url, e.TargetFrameName);

            EventsHandler?.OnNavigating(e.Url);
        }

        private void DisableSelection()
        {
            // Needs a loaded document with at least one head element, because the script is
            // appended to the first one.
            var scriptElement = _webBrowser.Document.CreateElement("SCRIPT");
            var ielem = (IHTMLScriptElement)scriptElement.DomElement;
            // The injected function only defines a handler; it takes effect when it is invoked
            // below, making every selectstart return false.
            ielem.SetText("function disallowSelection(){ document.onselectstart=new Function ('return false;'); }");
            ielem.SetType("text/javascript");

            _webBrowser.Document.GetElementsByTagName("head")[0].AppendChild(scriptElement);
            _webBrowser.Document.InvokeScript("disallowSelection");
        }
        #endregion
    }
}
