/*
 * Supplies the fixed web addresses of the browser extension in each browser's add-on store and of
 * its product page. It is exported to the DryIoc container as the IBrowserSafety implementation.
 */
using System;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IBrowserSafety))]
    public class BrowserSafety : IBrowserSafety
    {
        /// <summary>
        /// Each property builds a new Uri on every read rather than caching one, so callers never
        /// share an instance.
        /// </summary>
        public Uri ChromeExtensionUrl => new Uri("https://chrome.google.com/webstore/detail/dalrotia-safe-shopping/flliilndjeohchalpbbcdekjklbdgfkk");
        public Uri FirefoxExtensionUrl => new Uri("https://addons.mozilla.org/firefox/addon/dalrotia-browser-safety/");
        public Uri OperaExtensionUrl => new Uri("https://addons.opera.com/en/extensions/details/dalrotia-browser-safety/");
        public Uri EdgeExtensionUrl => new Uri("https://microsoftedge.microsoft.com/addons/detail/caiblelclndcckfafdaggpephhgfpoip");
        public Uri WebsiteUrl => new Uri("https://www.vendor.example/en/dalrotia-browser-safety");
    }
}
