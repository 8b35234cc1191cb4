/*
 * Exposes the overall trade-compliance service to IPC clients. The constructor wires the service's
 * embargo-activation feed and status property to local events, and the handlers forward each event
 * to clients through SendEvent. GetStatus answers with the status property's current value.
 * OnEmbargoConfirmed hands the client's confirmation back to the service, which records the
 * embargo as announced. Dispose ends both subscriptions, so no further events are forwarded.
 */
using System;
using System.Reactive.Disposables;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance.Ipc
{
    [ExportEx(typeof(ITradeComplianceServiceHost))]
    public sealed class TradeComplianceServiceHost : HostBaseService, ITradeComplianceServiceHost
    {
        private readonly ITradeComplianceService _tradeComplianceService;
        /// <summary>
        /// Holds both service subscriptions in one CompositeDisposable so that Dispose ends them
        /// together.
        /// </summary>
        private readonly IDisposable _subscriptions;

        public TradeComplianceServiceHost(IHostCommunicationService hostCommunicationService, ITradeComplianceService tradeComplianceService)
            : base(hostCommunicationService)
        {
            // Forwards the local events to connected clients under the events' own names.
            EmbargoActivated += (sender, args) => SendEvent(nameof(EmbargoActivated), args);
            StatusChanged += (sender, args) => SendEvent(nameof(StatusChanged), args);

            _tradeComplianceService = tradeComplianceService;
            // Turns the service's observables into .NET events. The status subscription fires at
            // once with the current value, before any handler but the forwards above is attached.
            _subscriptions = new CompositeDisposable(
                _tradeComplianceService.EmbargoActivationFeed.Subscribe(_ => EmbargoActivated?.Invoke(this, new DefaultArgs())),
                _tradeComplianceService.Status.Subscribe(status => StatusChanged?.Invoke(this, new StatusChangedArgs { Status = status })));
        }

        protected override Type ClientServiceType => typeof(ITradeComplianceServiceClient);
        public event EventHandler<DefaultArgs> EmbargoActivated;
        public event EventHandler<StatusChangedArgs> StatusChanged;

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        /// <summary>
        /// Reads the service's current value on each call rather than reusing the last
        /// StatusChanged payload, so a client gets the state at the moment it asks.
        /// </summary>
        public GetStatusResponse GetStatus()
        {
            return new GetStatusResponse
            {
                Response = Dalrotia.Spotlight.Common.Interface.Response.EResponse.Ok,
                Status = _tradeComplianceService.Status.Value
            };
        }

        /// <summary>
        /// Always answers Ok. ConfirmEmbargo only marks the embargo as announced, and the service
        /// acts on that mark the next time it runs its exit check.
        /// </summary>
        public Dalrotia.Spotlight.Common.Interface.Response.DefaultResponse OnEmbargoConfirmed()
        {
            _tradeComplianceService.ConfirmEmbargo();
            return Dalrotia.Spotlight.Common.Interface.Response.DefaultResponse.Ok;
        }
    }
}
