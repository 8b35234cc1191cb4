/*
 * Web browser event handler for message windows. It blocks every URL, records whether a navigation
 * error happened, and on document completion forwards the uri, size, document and error flag to
 * the DocumentComplete callback.
 */
using System;
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Html
{
    public class MessagingHtmlEventsHandler : IHtmlEventsHandler
    {
        public Action<DocumentCompletedEventArgs> DocumentComplete { get; set; }

        public bool IsUrlAllowed(string url)
        {
            // Returns false for every url, whatever its value.
            return false;
        }

        /// <summary>
        /// Set to true by any navigation error and cleared only by ResetNavigationError; callers
        /// must reset it before a new navigation, or an earlier error is reported again.
        /// </summary>
        private bool _isNavigationError;

        public void ResetNavigationError()
        {
            _isNavigationError = false;
        }

        public void OnNavigateError(Uri uri, int statusCode)
        {
            _isNavigationError = true;
        }

        public void OnDocumentComplete(Uri url, Size? documentSize, IWebDocument document)
        {
            var args = new DocumentCompletedEventArgs(url, documentSize, document, _isNavigationError);
            // Nothing is raised if no callback is assigned.
            DocumentComplete?.Invoke(args);
        }

        public void OnNavigated(Uri uri)
        {
            // Not used
        }

        public void OnNavigating(Uri uri)
        {
            // Not used
        }
    }
}
