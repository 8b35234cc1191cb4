using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Updater of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Updater : Proxy<IUpdater>, IUpdater
    {
        public Updater(IMessenger messenger) : base(messenger)
        {
        }

        public bool IsUpdateRunning() => Call<bool>(nameof(IsUpdateRunning));
        public bool StartUpdate(string downloadServer, bool forceUpdate) => Call<bool>(nameof(StartUpdate), downloadServer, forceUpdate);
        public DateTime LastSuccessfulUpdate() => Call<DateTime>(nameof(LastSuccessfulUpdate));
        public event EventHandler<UpdateStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<UpdateResult> UpdateFinished { add => Subscribe(nameof(UpdateFinished), value); remove => Unsubscribe(nameof(UpdateFinished), value); }
        public event EventHandler RebootNeeded { add => Subscribe(nameof(RebootNeeded), value); remove => Unsubscribe(nameof(RebootNeeded), value); }
    }
}
