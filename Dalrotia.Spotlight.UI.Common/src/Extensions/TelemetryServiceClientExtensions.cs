/*
 * Lets callers pass a bare string instead of building telemetry argument objects. Each method
 * wraps the value in the matching args type and forwards it to the client.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Extensions
{
    public static class TelemetryServiceClientExtensions
    {
        public static void ShowScreen(this ITelemetryServiceClient telemetryServiceClient, string viewKey)
        {
            // This binds to the interface method taking the args object, not back to this
            // extension, because the argument type differs.
            telemetryServiceClient.ShowScreen(new TelemetryShowScreenArgs { ViewKey = viewKey });
        }

        public static void ButtonClick(this ITelemetryServiceClient telemetryServiceClient, string buttonName)
        {
            telemetryServiceClient.ButtonClick(new TelemetryButtonClickArgs { ButtonName = buttonName });
        }
    }
}
