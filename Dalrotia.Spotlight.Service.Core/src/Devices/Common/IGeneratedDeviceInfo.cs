/*
 * Declares reading and deleting the machine identifier and the telemetry identifier.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    public interface IGeneratedDeviceInfo
    {
        string GetMachineId();

        string GetTelemetryId();

        void DeleteMachineId();

        void DeleteTelemetryId();
    }
}
