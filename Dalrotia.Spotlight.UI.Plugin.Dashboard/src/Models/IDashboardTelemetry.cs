/*
 * Builds a telemetry event for a dashboard button click named by a command string.
 */
using Dalrotia.Spotlight.Core.Telemetry;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    public interface IDashboardTelemetry
    {
        ITelemetryEvent ButtonClick(string command);
    }
}
