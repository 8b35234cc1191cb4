/*
 * Exposes trade compliance state to the UI as reactive values built on the IPC client. Status is
 * created on first access, taking its initial value from a synchronous host call and then
 * following the client's StatusChanged events. EmbargoActivationFeed turns each EmbargoActivated
 * event into a Unit, and ConfirmEmbargo forwards the confirmation to the host.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.TradeCompliance
{
    [ExportEx(typeof(ITradeComplianceService))]
    class TradeComplianceService : ITradeComplianceService, ITradeComplianceStatusProvider
    {
        private readonly ITradeComplianceServiceClient _client;
        private readonly Lazy<IReactiveProperty<TradeComplianceStatus>> _status;

        public TradeComplianceService(ITradeComplianceServiceClient client)
        {
            _client = client;

            // The Lazy defers the host round trip and the event hookup until Status is first read,
            // not when the service is built.
            _status = new Lazy<IReactiveProperty<TradeComplianceStatus>>(() => 
                Observable.FromEventPattern<StatusChangedArgs>(client, nameof(client.StatusChanged))
                .Select(pattern => pattern.EventArgs.Status)
                .ToProperty(FetchStatusFromHost()));

            // FromEventPattern attaches a handler only when the feed is subscribed, one per
            // subscriber.
            EmbargoActivationFeed = Observable.FromEventPattern<DefaultArgs>(client, nameof(client.EmbargoActivated)).Select(_ => Unit.Default);
        }

        public IObservable<Unit> EmbargoActivationFeed { get; }
        public IReactiveProperty<TradeComplianceStatus> Status => _status.Value;

        public void ConfirmEmbargo() => _client.OnEmbargoConfirmed();

        private TradeComplianceStatus FetchStatusFromHost()
        {
            var getStatusResponse = _client.GetStatus();
            // A failed GetStatus falls back to InGoodStanding, so a host error is shown as good
            // standing.
            return getStatusResponse.IsSuccess()
                ? getStatusResponse.Status
                : TradeComplianceStatus.InGoodStanding;
        }
    }
}
