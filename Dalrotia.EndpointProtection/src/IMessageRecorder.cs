using System;
using MessageRpc.Net;
using Newtonsoft.Json.Linq;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Entry points for recording calls and handling elevation. The attribute on each method sets
    /// the caller trust it needs, from Untrusted up to Admin. SendCallsWithoutUacForTrustedClients
    /// is the only member open to untrusted callers, and its result depends on who calls. A trusted
    /// caller gets false. An untrusted caller gets true for calls that need no UAC, while calls
    /// that do need UAC trigger the prompt.
    /// </summary>
    public interface IMessageRecorder
    {
        /// <summary>
        /// For calls coming from trusted clients, this function will return false.
        /// For calls coming from untrusted clients, this function will:
        /// - For UAC-requiring calls, trigger UAC.
        /// - For non-UAC-requiring calls, return true.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Untrusted)]
        bool SendCallsWithoutUacForTrustedClients(JObject obj);
        /// <summary>
        /// This function will return true and send a message to EPP Service. Calls without UAC are dropped without prior recordings.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        bool SendCallsWithOnlyOneUac(JObject obj);
        /// <summary>
        /// Diagnostic for SC. Will be removed in EPP 5.x.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Admin)]
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        bool RunAsTrusted(JObject obj);
        /// <summary>
        /// Check if it is possible to run as ADMIN
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        bool RunAsAdmin(JObject obj);
    }
}
