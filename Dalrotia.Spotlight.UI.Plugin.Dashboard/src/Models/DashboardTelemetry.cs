/*
 * Builds telemetry events for dashboard button clicks. Each event carries the clicked command and,
 * when a known bundle is detected, a variant tag. The class is exported to the container as the
 * IDashboardTelemetry implementation.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    [ExportEx(typeof(IDashboardTelemetry))]
    internal class DashboardTelemetry: IDashboardTelemetry
    {
        private readonly ITelemetry _telemetry;
        private readonly IBundleVerifier _bundleVerifier;
        private const string EventName = "Spotlight Dashboard Button Click";

        public DashboardTelemetry(ITelemetry telemetry, IBundleVerifier bundleVerifier)
        {
            _telemetry = telemetry;
            _bundleVerifier = bundleVerifier;
        }

        public ITelemetryEvent ButtonClick(string command)
        {
            // Select maps the variant into a property only when GetVariant found one; a None
            // result stays None and is passed on as such.
            return _telemetry.CreateEvent(EventName)
                             .WithProperty(TelemetryProperties.Command(command))
                             .WithOptionalProperty(GetVariant().Select(DashboardTelemetryProperties.Variant));
        }

        /// <summary>
        /// The bundle checks run in a fixed order, so a bundle passing several checks is tagged by
        /// the first match. Passing none gives None.
        /// </summary>
        private Maybe<string> GetVariant()
        {
            if (_bundleVerifier.IsVpnBundle())
                return "vpn";
            if (_bundleVerifier.IsSoftwareUpdaterBundle())
                return "swu";
            if (_bundleVerifier.IsSpeedupBundle())
                return "speedup";

            return Maybe.None;
        }
    }
}
