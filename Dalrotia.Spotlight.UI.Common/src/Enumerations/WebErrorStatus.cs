/*
 * Eighteen request statuses, Unknown at 0 through Ok at 17, with no aliases.
 */
namespace Dalrotia.Spotlight.UI.Common.Enumerations
{
    public enum WebErrorStatus
    {
        Unknown,
        CertificateCommonNameIsIncorrect,
        CertificateExpired,
        ClientCertificateContainsErrors,
        CertificateRevoked,
        CertificateIsInvalid,
        ServerUnreachable,
        Timeout,
        ErrorHttpInvalidServerResponse,
        ConnectionAborted,
        ConnectionReset,
        Disconnected,
        CannotConnect,
        HostNameNotResolved,
        OperationCanceled,
        RedirectFailed,
        UnexpectedError,
        /// <summary>
        /// Ok sits last rather than first, so an unset value reads as Unknown instead of success.
        /// </summary>
        Ok,
    }
}
