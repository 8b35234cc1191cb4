using System;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using DryIoc;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    /// <summary>
    /// Interface for remote HTML source.
    /// </summary>
    public interface IWebContentProvider
    {
        /// <summary>
        /// Remote http url
        /// </summary>
        Uri? Url { get; }

        /// <summary>
        /// Interface to handle scripts from JavaScript to Realm code.
        /// All public methods and properties would be exposed for JavaScript
        /// under 'window.external.*'
        /// </summary>
        IHtmlBridge? ObjectForScripting { get; }

        /// <summary>
        /// Interface to handle HTML view events
        /// </summary>
        IHtmlEventsHandler? EventsHandler { get; }

        IContainer? DiContainer { get; }
    }
}
