using System;
using System.Threading.Tasks;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Web traffic filtering of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class NetProtection : Proxy<INetProtection>, INetProtection
    {
        public NetProtection(IMessenger messenger) : base(messenger)
        {
        }

        public void StartProtection() => Call(nameof(StartProtection));
        public void StopProtection() => Call(nameof(StopProtection));
        public bool IsActive() => Call<bool>(nameof(IsActive));
        public event EventHandler<TlsHandshakeInfo> OnTlsHandshake { add => Subscribe(nameof(OnTlsHandshake), value); remove => Unsubscribe(nameof(OnTlsHandshake), value); }
        public Task SetOnTlsHandshakeResult(ulong tag, FilterAction action) => Task.Run(() => Call(nameof(SetOnTlsHandshakeResult), tag, action));
        public event EventHandler<HttpRequestInfo> OnHttpRequest { add => Subscribe(nameof(OnHttpRequest), value); remove => Unsubscribe(nameof(OnHttpRequest), value); }
        public Task SetOnHttpRequestResult(ulong connectId, ulong requestId, FilterAction action) => Task.Run(() => Call(nameof(SetOnHttpRequestResult), connectId, requestId, action));
        public event EventHandler<ProtectionStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<InfoOnDomainBlacklisted> OnDomainBlacklisted { add => Subscribe(nameof(OnDomainBlacklisted), value); remove => Unsubscribe(nameof(OnDomainBlacklisted), value); }
        public event EventHandler<InfoOnFileDetected> OnFileDetected { add => Subscribe(nameof(OnFileDetected), value); remove => Unsubscribe(nameof(OnFileDetected), value); }
        public event EventHandler<InfoOnWebContentCategoryMatch> OnWebContentCategoryMatch { add => Subscribe(nameof(OnWebContentCategoryMatch), value); remove => Unsubscribe(nameof(OnWebContentCategoryMatch), value); }
        public event EventHandler<InfoOnInvalidCertificate> OnInvalidCertificate { add => Subscribe(nameof(OnInvalidCertificate), value); remove => Unsubscribe(nameof(OnInvalidCertificate), value); }
    }
}
