/*
 * Repair state holds a feature flag, the last attempt time, a resume counter and reboot flags.
 */
using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair
{
    internal interface IRepairState
    {
        bool IsFeatureEnabled { get; }

        /// <summary>
        /// Maybe lets "no attempt yet" be empty instead of a sentinel date.
        /// </summary>
        Maybe<DateTime> LatestAttemptUtc { get; set; }

        int ResumeFlowAttempt { get; set; }

        /// <summary>
        /// Read-only here. It changes only through RequireReboot and ResetRebootRequired.
        /// </summary>
        bool IsRebootRequired { get;  }

        bool HasRebooted { get; }

        void RequireReboot();

        void ResetRebootRequired();
    }
}
