/*
 * Shorthand that sends a button-click telemetry event carrying only the given button name.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater
{
    internal static class TelemetryServiceClientExtensions
    {
        public static void RecordButtonClicked(this ITelemetryServiceClient telemetry, string buttonName)
        {
            telemetry.ButtonClick(new TelemetryButtonClickArgs { ButtonName = buttonName });
        }
    }
}
