using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// AMSI service of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Amsi : Proxy<IAmsi>, IAmsi
    {
        public Amsi(IMessenger messenger) : base(messenger)
        {
        }

        public void Start() => Call(nameof(Start));
        public void Stop() => Call(nameof(Stop));
        public bool IsActive() => Call<bool>(nameof(IsActive));
        public event EventHandler<ProtectionStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<AmsiAlert> AmsiAlertEvent { add => Subscribe(nameof(AmsiAlertEvent), value); remove => Unsubscribe(nameof(AmsiAlertEvent), value); }
    }
}
