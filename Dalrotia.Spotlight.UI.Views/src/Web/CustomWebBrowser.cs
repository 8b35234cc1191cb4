/*
 * Extends the WinForms browser control in two ways. A COM connection point sink, connected in
 * CreateSink and disconnected in DetachSink, turns the browser's navigation errors into the
 * NavigateError event. PreProcessMessage filters input before the browser sees it: left clicks go
 * to an optional recaptcha link handler, listed clipboard shortcuts pass when an element is
 * focused, and F5, Control or Alt combinations, and Backspace outside text fields are swallowed.
 */
namespace Dalrotia.Spotlight.UI.Views.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
    using Keys = System.Windows.Forms.Keys;

    public class CustomWebBrowser : WebBrowser
    {
        /// <summary>
        /// Each entry is a key plus an exact modifier set; ModifierKeys must equal the second item,
        /// so Ctrl+Shift+V matches no entry.
        /// </summary>
        private readonly List<System.Tuple<Keys, Keys>> _clipboardOperations =
            new List<System.Tuple<Keys, Keys>>
        {
            new System.Tuple<Keys, Keys>(Keys.V, Keys.Control),
            new System.Tuple<Keys, Keys>(Keys.Insert, Keys.Shift),
            new System.Tuple<Keys, Keys>(Keys.C, Keys.Control),
            new System.Tuple<Keys, Keys>(Keys.Insert, Keys.Control),
            new System.Tuple<Keys, Keys>(Keys.Z, Keys.Control),
            new System.Tuple<Keys, Keys>(Keys.X, Keys.Control)
        };

        /// <summary>
        /// Both must be set before TrackRecaptchaLinks is turned on, since the handler receives
        /// their values at that moment.
        /// </summary>
        public IDefaultBrowserLauncher BrowserLauncher { get; set; }
        public IRecaptcha Recaptcha { get; set; }

        public event EventHandler<WebBrowserNavigateErrorEventArgs> NavigateError;

        private AxHost.ConnectionPointCookie _navigateErrorCookie;

        /// <summary>
        /// The browser's NavigateError event (not raised by WebBrowser itself) reaches
        /// BrowserOnNavigateError through a sink on its event connection point.
        /// </summary>
        protected override void CreateSink()
        {
            base.CreateSink();
            _navigateErrorCookie = new AxHost.ConnectionPointCookie(
                ActiveXInstance, new NavigateErrorSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            _navigateErrorCookie?.Disconnect();
            _navigateErrorCookie = null;
            base.DetachSink();
        }

        private void BrowserOnNavigateError(object pdisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
        {
            // The COM values are cast to string, string and int; cancel is not changed here, so
            // navigation continues.
            NavigateError?.Invoke(this, new WebBrowserNavigateErrorEventArgs((string)url, (string)frame, (int)statusCode));
        }

        private bool _trackRecaptchaLinks;
        private RecaptchaLinksHandler _recaptchaLinksHandler;

        public bool TrackRecaptchaLinks
        {
            get => _trackRecaptchaLinks;
            set
            {
                _trackRecaptchaLinks = value;
                // Each true assignment builds a new handler; false drops it, which stops click
                // forwarding.
                _recaptchaLinksHandler = value
                    ? new RecaptchaLinksHandler(BrowserLauncher, Recaptcha)
                    : null;
            }
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            int wParam = msg.WParam.ToInt32();
            var active =  Document?.ActiveElement;

            if (msg.Msg == (int)WmMessage.LButtonDown)
            {
                // Clicks are only observed here; processing continues to the key checks and base
                // handling.
                _recaptchaLinksHandler?.Invoke(Document, msg);
            }

            // This is checked before the blocking rules, so Ctrl+C with a focused element reaches
            // the browser, while the same keys with no active element fall through and are blocked
            // by the modifier rule.
            if (msg.Msg == (int)WmMessage.KeyDown
                && active != null
                && _clipboardOperations.Any(item => wParam == (int)item.Item1 && ModifierKeys == item.Item2))
            {
                return base.PreProcessMessage(ref msg);
            }

            // 0x0104 and 0x0105 are WM_SYSKEYDOWN and WM_SYSKEYUP, sent for Alt combinations.
            if (msg.Msg == (int)WmMessage.KeyDown || msg.Msg == (int)WmMessage.KeyUp
                || msg.Msg == 0x0104 || msg.Msg == 0x0105)
            {
                if (wParam == (int)VirtualKeys.F5)
                {
                    // Block page refresh.
                    return true;
                }

                // Returning true marks the message handled so the browser never gets it; only a
                // lone Control or Alt counts, so Shift+Insert with no active element still passes.
                if (ModifierKeys == Keys.Control || ModifierKeys == Keys.Alt)
                {
                    return true;
                }

                // With no document or no focused element both tag checks are unequal, so Backspace
                // is blocked then too.
                if (wParam == (int)VirtualKeys.Back
                    && Document?.ActiveElement?.TagName != "INPUT"
                    && Document?.ActiveElement?.TagName != "TEXTAREA")
                {
                    // Block page navigation.
                    return true;
                }
            }

            return base.PreProcessMessage(ref msg);
        }

        /// <summary>
        /// ClassInterface None exposes only the implemented event interface to COM; the sink just
        /// forwards to the owning browser.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        private sealed class NavigateErrorSink : DWebBrowserEvents2
        {
            private readonly CustomWebBrowser _browser;

            public NavigateErrorSink(CustomWebBrowser browser)
            {
                _browser = browser;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                _browser.BrowserOnNavigateError(pDisp, ref url, ref frame, ref statusCode, ref cancel);
            }
        }
    }

    /// <summary>
    /// The web browser's event interface, called through IDispatch; only NavigateError is taken.
    /// </summary>
    [ComImport]
    [Guid("34a715a0-6587-11d0-924a-0020afc7ac4d")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        /// <summary>
        /// The browser dispatches by this DispId, so the id and parameter order, not the method
        /// name, decide the match.
        /// </summary>
        [DispId(271)]
        void NavigateError(
            [MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            ref object url,
            ref object frame,
            ref object statusCode,
            ref bool cancel);
    }
}
