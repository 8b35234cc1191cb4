/*
 * Hands out HTML events handlers configured through a fluent chain. The exported builder keeps no
 * state. Each of its With methods starts a fresh InnerBuilder, so every chain configures its own
 * instance. The inner builder keeps the latest value for each setting and returns itself so calls
 * can be chained. Its Build passes those values to HtmlEventsHandler. Any setting never supplied
 * stays null.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;

/// <inheritdoc />
[ExportEx(typeof(IHtmlEventsHandlerBuilder))]
public sealed class HtmlEventsHandlerBuilder : IHtmlEventsHandlerBuilder
{
    /// <inheritdoc />
    public IHtmlEventsHandlerBuilder WithAllowedUrls(IEnumerable<string> allowedUrls)
    {
        // Starting from a new InnerBuilder means two chains begun from the same exported instance
        // never share settings.
        return new InnerBuilder().WithAllowedUrls(allowedUrls);
    }

    /// <inheritdoc />
    public IHtmlEventsHandlerBuilder WithDocumentComplete(Action<string, IWebDocument> onDocumentComplete)
    {
        return new InnerBuilder().WithDocumentComplete(onDocumentComplete);
    }

    /// <inheritdoc />
    public IHtmlEventsHandlerBuilder WithNavigateError(Action<Uri, int> onNavigateError)
    {
        return new InnerBuilder().WithNavigateError(onNavigateError);
    }

    /// <inheritdoc />
    public IHtmlEventsHandlerBuilder WithNavigated(Action<Uri> onNavigated)
    {
        return new InnerBuilder().WithNavigated(onNavigated);
    }

    /// <inheritdoc />
    public IHtmlEventsHandler Build()
    {
        // Building without any With call yields a handler whose allowed URLs and callbacks are all
        // null.
        return new InnerBuilder().Build();
    }

    private sealed class InnerBuilder : IHtmlEventsHandlerBuilder
    {
        /// <summary>
        /// Stays null until WithAllowedUrls is called. Build passes it on unchanged.
        /// </summary>
        private IEnumerable<string>? _allowedUrls;

        private Action<string, IWebDocument>? _documentComplete;

        private Action<Uri, int>? _navigateError;

        private Action<Uri>? _navigated;

        /// <inheritdoc />
        public IHtmlEventsHandlerBuilder WithAllowedUrls(IEnumerable<string> allowedUrls)
        {
            // A repeated call replaces the earlier sequence rather than adding to it.
            _allowedUrls = allowedUrls;
            // Returning this keeps the rest of the chain on the same instance.
            return this;
        }

        /// <inheritdoc />
        public IHtmlEventsHandlerBuilder WithDocumentComplete(Action<string, IWebDocument> onDocumentComplete)
        {
            _documentComplete = onDocumentComplete;
            return this;
        }

        /// <inheritdoc />
        public IHtmlEventsHandlerBuilder WithNavigateError(Action<Uri, int> onNavigateError)
        {
            _navigateError = onNavigateError;
            return this;
        }

        /// <inheritdoc />
        public IHtmlEventsHandlerBuilder WithNavigated(Action<Uri> onNavigated)
        {
            _navigated = onNavigated;
            return this;
        }

        /// <inheritdoc />
        public IHtmlEventsHandler Build() => new HtmlEventsHandler(_allowedUrls, _navigateError, _documentComplete, _navigated);
    }
}
