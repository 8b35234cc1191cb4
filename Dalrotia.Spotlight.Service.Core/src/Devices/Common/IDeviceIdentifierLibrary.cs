/*
 * Declares a disposable source of endpoint, fingerprint and hardware identifier strings.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    internal interface IDeviceIdentifierLibrary : IDisposable
    {
        string GetEndpointId();

        string GetFingerprint();

        string GetHwId();
    }
}
