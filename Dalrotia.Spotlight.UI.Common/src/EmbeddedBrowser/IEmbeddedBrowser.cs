using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public interface IEmbeddedBrowser : IWebHost, IDisposable
    {
        event EventHandler<WebResourceRequestedEventArgs> WebResourceRequested;
        event EventHandler MainProcessFailed;

        /// <summary>
        /// The current page address; it may change through redirects after Navigate.
        /// </summary>
        Uri Source { get; }

        bool IsDisposed { get; }

        Color BackgroundColor { get; set; }

        void Show(ContentPresenter contentPresenter);

        void Navigate(Uri uri);

        /// <summary>
        /// Exposes c-sharp object. For c#->realm  communication.
        /// JS: use 'window.external' and expose function in c-hash to use in realm
        /// It would not allow to call realm-js code from c-hash
        /// </summary>
        void ExposeHostObject(string exposedName, object obj);

        /// <summary>
        /// Add JS code, which would be executed after DOM creation
        /// </summary>
        /// <remarks>It forces browser split script to several async operation
        /// (aka promise) and overall return some string value later always.</remarks>
        /// <returns>Identifier to remove that script using
        /// <see cref="IWebHost.RemoveDocumentCreatedScriptAsync"/></returns>
        Task<string> AddScriptToRunBeforeParsingHtmlAsync(string javascript);

        /// <summary>
        /// Adds a resource request filter to intercept some resource request
        /// </summary>
        /// <param name="uriWildcard">uri wild card to intercept particular resource requests</param>
        void AddResourceRequestInterception(string uriWildcard);

        // hacky solution to get rid off black border in winform (WPF) Form host embedding
        void UpdateWindowPosition();

        /// <summary>
        /// Must finish before the instance is shown or navigated.
        /// </summary>
        Task Initialize(ContentPresenter contentPresenter);

        Task SuspendAsync();
    }
}
