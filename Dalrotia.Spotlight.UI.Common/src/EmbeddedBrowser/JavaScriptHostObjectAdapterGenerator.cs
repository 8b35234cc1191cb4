using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    /// <summary>
    /// Pages written for the former browser control call the bridge as window.&lt;host name&gt;
    /// (window.external) and wait for its answers; the script puts the synchronous proxy of the
    /// host object there.
    /// </summary>
    [ExportEx(typeof(IJavaScriptHostObjectAdapterGenerator))]
    internal sealed class JavaScriptHostObjectAdapterGenerator : IJavaScriptHostObjectAdapterGenerator
    {
        public string Generate(IHtmlBridge bridge, string hostName)
        {
            return $"window.{hostName} = window.chrome.webview.hostObjects.sync.{hostName};";
        }
    }
}
