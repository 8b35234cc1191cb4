using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions
{
    public static class NativeBridgeExtensions
    {
        /// <summary>
        /// Gives the page the message's native bridge under the global name NCP, which the bridge
        /// script then reads.
        /// </summary>
        public static async Task AddNativeBridgeAsync(this IWebHost host, INativeBridge bridge, string bridgeScript)
        {
            bridge.SetCallbackInvoker(host.InvokeCallback);
            host.SetScriptsHost("NCP", bridge);
            await host.AddScriptAsync("const NCP = window.chrome.webview.hostObjects.sync.NCP;");
            await host.AddScriptAsync(bridgeScript);
        }
    }
}
