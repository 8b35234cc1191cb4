using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Resources;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Views.Web
{
    /// <summary>
    /// Handles clicks to recaptcha privacy links that otherwise do not open.
    /// </summary>
    internal class RecaptchaLinksHandler
    {
        /// <summary>
        /// Launcher for the system default web browser.
        /// </summary>
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;

        /// <summary>
        /// Recaptcha service providing, among other things, the locations of the privacy links.
        /// </summary>
        private readonly IRecaptcha _recaptcha;

        /// <summary>
        /// Contructs a new instance of RecaptchaLinksHandler.
        /// </summary>
        public RecaptchaLinksHandler(IDefaultBrowserLauncher defaultBrowserLauncher, IRecaptcha recaptcha)
        {
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _recaptcha = recaptcha;
        }

        /// <summary>
        /// Maps a click in msg to page coordinates and opens the matching policy page. msg.LParam
        /// must pack the client x in the low word and y in the high word.
        /// </summary>
        public void Invoke(HtmlDocument document, Message msg)
        {
            if (document?.Body == null)
            {
                return;
            }
            // parsing x-y coordinates from lParam (source: https://learn.microsoft.com/en-us/windows/win32/inputdev/wm-mousemove)
            double x = (int)msg.LParam & (int)ushort.MaxValue;
            // The shift keeps the sign bits above the low word, so y is only correct while the
            // high word is non-negative.
            double y = (int)msg.LParam >> 16;

            // adapt coordinates to DIP and to the top-left corner of the recaptcha widget
            double screenScaling = GetScreenScaling();
            // Physical pixels become device-independent units. At 144 dpi the scaling is 1.5, so
            // x=300 becomes 200.
            x /= screenScaling;
            y /= screenScaling;
            Rectangle clientRect = document.Body.ClientRectangle;
            // The body's client size is subtracted so the point is measured against the same
            // origin the widget rectangles use.
            x -= clientRect.Width;
            y -= clientRect.Height;

            // One lower-case tag serves both the rectangle lookup and the hl query value, so the
            // hit area and the opened page use the same language.
            string language = TranslationManager.Instance.CurrentLanguage.IetfLanguageTag.ToLower();

            // check whether the (x, y) coordinates lie within the rectangle of the privacy policy link
            if (IsPointInRect(x, y, _recaptcha.GetPrivacyRect(language)))
            {
                _defaultBrowserLauncher.Open(new Uri($"https://policies.google.com/privacy?hl={language}"));
                // Returning here means only one page opens even if the two rectangles overlap.
                return;
            }

            // check whether the (x, y) coordinates lie within the rectangle of the terms of service link
            if (IsPointInRect(x, y, _recaptcha.GetTermsRect(language)))
            {
                _defaultBrowserLauncher.Open(new Uri($"https://policies.google.com/terms?hl={language}"));
            }
        }

        /// <summary>
        /// Returns whether the given HTML element is likely a recaptcha widget.
        /// 
        /// NOTE
        /// this method gets called for all HTML elements that get loaded in the WebBrowser control
        /// therefore, performance might be negatively affected if it is too complex
        /// </summary>
        /// <param name="element">The element to be checked.</param>
        public static bool IsAttachable(IHTMLElement element)
        {
            // Runs for every loaded element, so it stays to one attribute read and one tag
            // comparison. A null element or missing src yields false.
            string src = element?.GetAttribute("src", 0) as string;
            return element?.GetTagName() == "IFRAME" && (src?.Contains("recaptcha") ?? false);
        }

        /// <summary>
        /// Returns whether (x, y) is contained within the bounds of the given rectangle.
        /// </summary>
        /// <param name="x">The x coordinate of the point to check</param>
        /// <param name="y">The y coordinate of the point to check</param>
        /// <param name="rect">The rectangle to check</param>
        private bool IsPointInRect(double x, double y, Rect rect)
        {
            // Edges count as inside, so a point on the border counts as a hit.
            return x >= rect.Left && x <= rect.Right && y >= rect.Top && y <= rect.Bottom;
        }

        /// <summary>
        /// Returns the current screen scaling.
        /// </summary>
        private double GetScreenScaling()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // The larger axis value is used. A non-positive dpi falls back to 1, so the
                // division by the scaling never divides by zero.
                double dpi = Math.Max(graphics.DpiX, graphics.DpiY);
                return dpi > 0 ? dpi / 96 : 1;
            }
        }
    }
}
