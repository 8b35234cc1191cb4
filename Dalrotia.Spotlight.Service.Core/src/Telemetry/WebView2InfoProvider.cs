/*
 * Reports the WebView2 version and availability flag as heartbeat properties. The version falls
 * back to "n/a" when none is returned.
 */
using DryIocAttributes;
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Browser;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal sealed class WebView2InfoProvider : IHeartbeatPropertiesProvider
    {
        private readonly IWebView2Info _webView2Info;

        public WebView2InfoProvider(IWebView2Info webView2Info)
        {
            _webView2Info = webView2Info;
        }

        /// <summary>
        /// Both values are read on each enumeration because this is an iterator. Availability is
        /// passed through unchanged.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            yield return new KeyValuePair<string, object>("WebView2 Version", GetWebView2Version());
            yield return new KeyValuePair<string, object>("WebView2 Availability", _webView2Info.IsAvailable);
        }

        /// <summary>
        /// Null, empty or whitespace-only versions all become "n/a", so the property is always
        /// present with a string value.
        /// </summary>
        private string GetWebView2Version()
        {
            var version = _webView2Info.GetVersion();
            if (!string.IsNullOrWhiteSpace(version))
            {
                return version;
            }

            return "n/a";
        }
    }
}
