using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// (Antimalware Scan Interface)
    /// </summary>
    [EppDocumentation(Documentation = @"(\href{https://learn.microsoft.com/en-us/windows/win32/amsi/antimalware-scan-interface-portal}{Antimalware Scan Interface})")]
    public interface IAmsi
    {
        /// <summary>
        /// AMSI service start.
        /// </summary>
        void Start();

        /// <summary>
        /// AMSI service stop.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void Stop();

        /// <summary>
        /// AMSI active state.
        /// </summary>
        bool IsActive();

        /// <summary>
        /// Protection Status.
        /// </summary>
        event EventHandler<ProtectionStatus> StatusChanged;

        /// <summary>
        /// AMSI Alert Event.
        /// </summary>
        event EventHandler<AmsiAlert> AmsiAlertEvent;
    }
}
