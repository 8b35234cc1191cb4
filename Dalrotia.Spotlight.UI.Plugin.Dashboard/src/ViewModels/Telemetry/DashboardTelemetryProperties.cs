using Dalrotia.Spotlight.Core.Telemetry;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Telemetry
{
    /// <summary>
    /// Properties of the dashboard's telemetry events.
    /// </summary>
    public static class DashboardTelemetryProperties
    {
        /// <summary>
        /// The bundle the product is sold in, e.g. "vpn".
        /// </summary>
        public static TelemetryEventProperty Variant(string variant) => new TelemetryEventProperty("variant", variant);
    }
}
