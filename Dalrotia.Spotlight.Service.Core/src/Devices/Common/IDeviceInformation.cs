/*
 * Declares read-only device and telemetry identifiers, the device type and name, and a
 * CultureInfo.
 */
using System.Globalization;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    public interface IDeviceInformation
    {
        string DeviceId { get; }

        string TelemetryId { get; }

        string DeviceType { get; }

        string DeviceName { get; }

        CultureInfo Culture { get; }
    }
}
