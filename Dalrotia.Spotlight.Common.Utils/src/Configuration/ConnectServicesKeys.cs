/*
 * Defines string constants for connect-service settings; each value comes from nameof, so it
 * always equals the constant's own identifier text.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    public static class ConnectServicesKeys
    {
        public const string CustomLoginToken = nameof(CustomLoginToken);
        public const string AuthToken = nameof(AuthToken);
        public const string AarrrBackendData = nameof(AarrrBackendData);
        public const string LoginToReactivateLicenseState = nameof(LoginToReactivateLicenseState);
        public const string HttpRequestTimeoutSeconds = nameof(HttpRequestTimeoutSeconds);
    }
}
