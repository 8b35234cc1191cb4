/*
 * Asks the telemetry bridge in a web host whether it supports a named feature, by running a small
 * script in the host and reading back its text result.
 */
using Dalrotia.Spotlight.UI.Common.Web;

using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions
{
    public static class TelemetryExtensions
    {
        /// <summary>
        /// Determines if the NCP telemetry bridge has messageShown API through Dalrotia.Product
        /// </summary>
        public static async Task<bool> SendsTelemetryViaMessageShownProductApi(this IWebHost host)
        {
            return await SupportsTelemetryFeature(host, "messageShownViaProductApi");
        }

        private static async Task<bool> SupportsTelemetryFeature(this IWebHost host, string featureKey)
        {
            var script = "(function(){try{return globalThis.TelemetryService.isSupported(\"" + featureKey + "\")===true;}catch(ex){return false;}})()";
            var result = await host.ExecuteScriptAsync(script);
            // Only "true" in any letter case counts. A null result, "false", or a script error
            // that the script itself catches all give false.
            return result != null && result.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
