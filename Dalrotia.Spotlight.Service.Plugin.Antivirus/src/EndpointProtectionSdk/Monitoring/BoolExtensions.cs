/*
 * Defines service status and restart-result enums plus IEppService. IEppService reports a
 * ServiceStatus and tries to start the service within a timeout, returning a bool.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Monitoring
{
    internal enum ServiceStatus
    {
        Unknown,
        Running,
        NotRunning,
        NotInstalled,
    }

    internal enum ServiceRestartResult
    {
        Success,
        Failure,
        Timeout,
        Error,
    }

    internal interface IEppService
    {
        ServiceStatus GetStatus();

        bool TryStartService(TimeSpan timeout);
    }
}
