/*
 * Stores install telemetry data so it can be retrieved later.
 */
namespace Dalrotia.Spotlight.Service.Core.Setup
{
    public interface IInstallEventStorage
    {
        void Store(InstallTelemetryData data);
    }
}
