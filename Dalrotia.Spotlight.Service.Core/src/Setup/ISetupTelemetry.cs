/*
 * Sends the install event, and sends the uninstall event with the data supplied.
 */
namespace Dalrotia.Spotlight.Service.Core.Setup
{
    public interface ISetupTelemetry
    {
        void SendInstallEvent();
        void SendUninstallEvent(UninstallTelemetryData telemetryData);
    }
}
