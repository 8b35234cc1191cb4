/*
 * Decides which URLs an embedded web view may load and passes browser events on to optional
 * callbacks given to the constructor. IsUrlAllowed parses the requested URL and checks it against
 * each allowed entry through IsMatch. OnNavigateError, OnDocumentComplete and OnNavigated call
 * their callback only when one was supplied. OnNavigating and OnNavigated write a debug log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    public class HtmlEventsHandler : IHtmlEventsHandler
    {
        private readonly Action<string, IWebDocument> _onDocumentComplete;
        private readonly Action<Uri, int> _onNavigateError;
        private readonly Action<Uri> _onNavigated;

        /// <summary>
        /// A null list allows every URL. An empty list allows none, because Any over no entries is
        /// false.
        /// </summary>
        private readonly IEnumerable<string> _allowedUrls;

        private readonly ILogger _logger = LoggerFactory.GetLogger<HtmlEventsHandler>(Component.SpotlightCore);

        public HtmlEventsHandler(IEnumerable<string> allowedUrls,
            Action<Uri, int> onNavigateError = null,
            Action<string, IWebDocument> onDocumentComplete = null,
            Action<Uri> onNavigated = null)

        {
            _allowedUrls = allowedUrls;
            _onNavigateError = onNavigateError;
            _onDocumentComplete = onDocumentComplete;
            _onNavigated = onNavigated;
        }

        public bool IsUrlAllowed(string url)
        {
            if (_allowedUrls == null)
                return true;

            // Null and relative URLs are rejected before matching, so IsMatch always receives an
            // absolute Uri.
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;

            return _allowedUrls.Any(allowed => IsMatch(uri, allowed));
        }

        private static bool IsMatch(Uri uri, string allowed)
        {
            if (string.IsNullOrWhiteSpace(allowed))
                return false;

            if (Uri.TryCreate(allowed, UriKind.Absolute, out var allowedUri))
            {
                if (!string.IsNullOrEmpty(allowedUri.Host))
                {
                    return string.Equals(uri.Scheme, allowedUri.Scheme, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(uri.Host, allowedUri.Host, StringComparison.OrdinalIgnoreCase)
                        && uri.Port == allowedUri.Port
                        && uri.AbsolutePath.StartsWith(allowedUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
                }

                // Both sides lack a host, so the whole absolute URI must start with the entry's
                // absolute URI.
                if (string.IsNullOrEmpty(uri.Host))
                    return uri.AbsoluteUri.StartsWith(allowedUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
            }

            // For example, "example.com/docs" splits into authority "example.com" and path
            // "/docs". An entry with no slash gets an empty path, which matches any path.
            var separator = allowed.IndexOf('/');
            var authority = separator < 0 ? allowed : allowed.Substring(0, separator);
            var path = separator < 0 ? string.Empty : allowed.Substring(separator);
            if (authority.Length == 0)
                return false;

            // An entry with a colon is compared with host:port, so a port in the entry must match
            // too.
            var host = authority.Contains(":") ? uri.Authority : uri.Host;
            var hostMatches = string.Equals(host, authority, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + authority, StringComparison.OrdinalIgnoreCase);

            return hostMatches && uri.AbsolutePath.StartsWith(path, StringComparison.OrdinalIgnoreCase);
        }

        public void OnNavigateError(Uri uri, int statusCode)
        {
            _onNavigateError?.Invoke(uri, statusCode);
        }

        public void OnDocumentComplete(Uri url, Size? documentSize, IWebDocument document)
        {
            // The callback receives the URL as its absolute string.
            _onDocumentComplete?.Invoke(url.AbsoluteUri, document);
        }


        public void OnNavigating(Uri uri)
        {
            _logger.Debug("Navigating to {AbsoluteUri}", uri.AbsoluteUri);
        }

        public void OnNavigated(Uri uri)
        { 
            _logger.Debug("Navigated to {AbsoluteUri}", uri.AbsoluteUri);
            _onNavigated?.Invoke(uri);
        }
    }
}
