using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Alert of the sentry (account setup) protection.
    /// </summary>
    [DataContract]
    public struct SentryProtectionAlert
    {
    }
}
