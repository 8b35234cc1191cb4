using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Configuration contract for the AMSI service. Every setter and every command that changes
    /// state, clears statistics or edits exclusions requires a Trusted caller. Getters and
    /// GetExcludedBuffers carry no attribute, so any client may read the options and the exclusion
    /// list. Changes to options are reported through ConfigurationChanged, and edits to buffer
    /// exclusions through ExclusionsChanged.
    /// </summary>
    public interface IAmsiConfigurator
    {
        /// <summary>
        /// AMSI Cache Options.
        /// </summary>
        AmsiCache CacheOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// AMSI Scanner Options.
        /// </summary>
        AmsiScanner ScannerOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// AMSI Remediation Options.
        /// </summary>
        AmsiRemediation RemediationOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// AMSI Telemetry Options.
        /// </summary>
        AmsiTelemetry TelemetryOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// AMSI Dumps Options.
        /// </summary>
        AmsiDumps DumpOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// AMSI Clear Statistics.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void ClearStatistics();

        /// <summary>
        /// AMSI Get Excluded Buffers.
        /// </summary>
        List<AmsiExcludedBuffer> GetExcludedBuffers();

        /// <summary>
        /// AMSI Add Excluded Buffer.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)] 
        void AddExcludedBuffer(AmsiExcludedBuffer value);

        /// <summary>
        /// AMSI Add Excluded Buffer.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddExcludedBuffer(AmsiAlert value);

        /// <summary>
        /// AMSI Remove Excluded Buffer.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)] 
        void RemoveExcludedBuffer(string triggerInfo);

        /// <summary>
        /// AMSI Enable native diagnosis interface.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void EnableDiagnosisInterface(bool enable);

        /// <summary>
        /// AMSI Service configuration changed.
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// AMSI Service exclusion list changed.
        /// </summary>
        event EventHandler ExclusionsChanged;

        /// <summary>
        /// AMSI feature state.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        bool Enabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
    }
}
