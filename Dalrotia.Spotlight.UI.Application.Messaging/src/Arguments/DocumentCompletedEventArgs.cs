/*
 * Immutable result of a finished document load: the document's Uri, an optional size, the loaded
 * IWebDocument and an error flag. It does not derive from EventArgs and is passed to a plain
 * Action callback.
 */
using System;
using System.Windows;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class DocumentCompletedEventArgs
    {
        public DocumentCompletedEventArgs(
            Uri uri,
            Size? documentSize,
            IWebDocument document,
            bool isError)
        {
            Uri = uri;
            DocumentSize = documentSize;
            Document = document;
            IsError = isError;
        }

        public Uri Uri { get; }
        public Size? DocumentSize { get; }
        public IWebDocument Document { get; }
        /// <summary>
        /// MessagingHtmlEventsHandler fills this from its navigation-error flag at the moment the
        /// document completes.
        /// </summary>
        public bool IsError { get; }
    }
}
