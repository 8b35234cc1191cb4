/*
 * Contract for hosting web content: navigation events, exposing host objects and bridges to
 * scripts, adding and running scripts, intercepting requests through IWebContent, and showing a
 * Uri together with extra scripts.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    public interface IWebHost
    {
        event EventHandler<NavigationStartingEventArgs> NavigationStarting;
        event EventHandler<Uri> SourceChanged;
        event EventHandler<NavigationCompletedEventArgs> NavigationCompleted;

        void InvokeCallback(object callback, string result);

        void SetScriptsHost(string name, object scriptsHost);
        Task SetLegacyScriptsHostAsync(string name, IHtmlBridge bridge);
        Task AddScriptAsync(string script);
        /// <summary>
        /// The returned string is the result of running the script.
        /// </summary>
        Task<string> ExecuteScriptAsync(string script);
        void InterceptRequests(IWebContent content);
        Task ShowContentAsync(Uri uri, params string[] scripts);
        void RefreshDisplay();
    }
}
