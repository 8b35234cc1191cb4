/*
 * Serializable argument types for asking for the protection status and for reporting changes to
 * protection and remediation status.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class GetProtectionStatusArgs : DefaultArgs
    {
        public bool ForceRefresh { get; set; }
    }

    [Serializable]
    public class ProtectionStatusChangedEventArgs : DefaultArgs
    {
        /// <summary>
        /// Maybe lets a change notification carry no overall status, which matches the Maybe that
        /// IProtectionModulesStatus.GetOverallStatus returns.
        /// </summary>
        public Maybe<AntivirusOverallStatus> Status { get; set; }
    }

    [Serializable]
    public class RemediationStatusEventArgs : DefaultArgs
    {
        public RemediationStatus Status { get; set; }
    }

    public enum RemediationStatus
    {
        /// <summary>
        /// Unknown is the first member with value 0, so an unset Status reads as Unknown.
        /// </summary>
        Unknown,
        InProgress,
        Finished,
        NotStarted,
        Started,
        Remediating
    }
}
