using System.Net;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Process-wide TLS setup of the programs, made before their first web request.
    /// </summary>
    public static class ServicePointManagerSetup
    {
        /// <summary>
        /// Turns TLS 1.2 on beside the protocols already allowed, so that higher ones stay on.
        /// </summary>
        public static void EnforceTls12OrHigherSupport()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
