using MessageRpc.Net;
using System;
using System.Threading.Tasks;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Web traffic filtering contract. OnTlsHandshake and OnHttpRequest are raised only toward the
    /// EppService level, and each one is answered through its matching Set...Result method, which
    /// carries the same restriction. A TLS verdict is matched by its tag. An HTTP verdict is
    /// matched by the pair of connectId and requestId, so both values must be echoed back from the
    /// indication. FilterAction.CarryOn leaves the default action in place. Stopping protection
    /// requires a Trusted caller, but starting it does not.
    /// </summary>
    public interface INetProtection
    {
        /// <summary>
        /// NetProtection start.
        /// </summary>
        void StartProtection();
        /// <summary>
        /// NetProtection stop.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void StopProtection();
        /// <summary>
        /// NetProtection active state.
        /// </summary>
        bool IsActive();
        /// <summary>
        /// TLS handshake indication.
        /// </summary>
        [SecurityAttribute(SecurityLevel.EppService)]
        event EventHandler<TlsHandshakeInfo> OnTlsHandshake;
        /// <summary>
        /// TLS handshake result. See <see cref="TlsHandshakeInfo"/>
        /// </summary>
        [SecurityAttribute(SecurityLevel.EppService)]
        Task SetOnTlsHandshakeResult(ulong tag, FilterAction action);
        /// <summary>
        /// HTTP request indication.
        /// </summary>
        [SecurityAttribute(SecurityLevel.EppService)]
        event EventHandler<HttpRequestInfo> OnHttpRequest;
        /// <summary>
        /// HTTP request indication result. See also <see cref="HttpRequestInfo"/>
        /// </summary>
        [SecurityAttribute(SecurityLevel.EppService)]
        Task SetOnHttpRequestResult(ulong connectId, ulong requestId, FilterAction action);
        /// <summary>
        /// Protection Status.
        /// </summary>
        event EventHandler<ProtectionStatus> StatusChanged;
        /// <summary>
        /// OnDomainBlacklisted Status.
        /// </summary>
        event EventHandler<InfoOnDomainBlacklisted> OnDomainBlacklisted;
        /// <summary>
        /// OnFileDetected Status.
        /// </summary>
        event EventHandler<InfoOnFileDetected> OnFileDetected;
        /// <summary>
        /// OnWebContentCategoryMatch Status.
        /// </summary>
        event EventHandler<InfoOnWebContentCategoryMatch> OnWebContentCategoryMatch;
        /// <summary>
        /// OnInvalidCertificate Status.
        /// </summary>
        event EventHandler<InfoOnInvalidCertificate> OnInvalidCertificate;
    }
}
