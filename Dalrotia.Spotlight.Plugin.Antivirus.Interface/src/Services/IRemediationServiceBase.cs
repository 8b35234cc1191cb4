using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    /// <summary>
    /// Status can be polled or followed through StatusChanged.
    /// </summary>
    public interface IRemediationServiceBase
    {
        /// <summary>
        /// Get the status of remediation
        /// </summary>
        RemediationResponse GetStatus();

        /// <summary>
        /// Inform the EPP sitch has changed
        /// </summary>
        event EventHandler<RemediationStatusEventArgs> StatusChanged;
    }
}
