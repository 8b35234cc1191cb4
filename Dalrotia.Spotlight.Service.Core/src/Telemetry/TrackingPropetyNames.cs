/*
 * Holds the property key string under which the application state is tracked.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    public static class TrackingPropetyNames
    {
        public const string ApplicationStatePropertyName = "ApplicationState";
    }
}
