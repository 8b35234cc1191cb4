/*
 * Callbacks around HTML navigation: a URL filter, navigation start and end, errors with an HTTP
 * status code, and document completion with an optional WPF size and the loaded document.
 */
using System;
using System.Windows;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    /// <summary>
    /// Interface to handle Web HTML view events
    /// </summary>
    public interface IHtmlEventsHandler
    {
        bool IsUrlAllowed(string url);
        void OnNavigating(Uri uri);
        void OnNavigated(Uri uri);
        void OnNavigateError(Uri uri, int statusCode);
        void OnDocumentComplete(Uri url, Size? documentSize, IWebDocument document);
    }
}
