using System;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Read-only version report for each component. The VDF and the main engine also report a
    /// release date. The Version objects are compared with System.Version semantics, so 1.2.10 is
    /// newer than 1.2.9.
    /// </summary>
    public interface IProductInformation
    {
        /// <summary>
        /// Virus definition base (VDF) Version.
        /// </summary>
        Version VdfVersion { get; }

        /// <summary>
        /// Virus definition base (VDF) creation date.
        /// </summary>
        DateTime VdfReleaseDate { get; }

        /// <summary>
        /// Main engine version.
        /// </summary>
        Version EngineVersion { get; }

        /// <summary>
        /// Main engine creation date.
        /// </summary>
        DateTime EngineReleaseDate { get; }

        /// <summary>
        /// Core engine version.
        /// </summary>
        Version CoreEngineVersion { get; }

        /// <summary>
        /// Real-Time protection version.
        /// </summary>
        Version RtpVersion { get; }

        /// <summary>
        /// NetProtection version.
        /// </summary>
        Version NetProtectionVersion { get; }

        /// <summary>
        /// OnDemandScan version.
        /// </summary>
        Version OnDemandScanVersion { get; }

        /// <summary>
        /// Remediation version.
        /// </summary>
        Version RemediationVersion { get; }

        /// <summary>
        /// Quarantine version.
        /// </summary>
        Version QuarantineVersion { get; }

        /// <summary>
        /// Firewall version.
        /// </summary>
        Version FirewallVersion { get; }

        /// <summary>
        /// Sentry (account setup) version.
        /// </summary>
        Version SentryVersion { get; }

        /// <summary>
        /// Endpoint Protection service version.
        /// </summary>
        Version EppVersion { get; }

        /// <summary>
        /// AMSI version.
        /// </summary>
        Version AmsiVersion { get; }
    }
}
