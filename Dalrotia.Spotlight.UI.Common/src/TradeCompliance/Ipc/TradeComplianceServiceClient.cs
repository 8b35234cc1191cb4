/*
 * IPC client for the trade compliance host service: status read, embargo confirmation and status
 * update are sent as parameterless commands through SendCommand, each returning its typed
 * response. TradeComplianceService attaches to its two events by name.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.TradeCompliance.Ipc
{
    [ExportEx(typeof(ITradeComplianceServiceClient))]
    public class TradeComplianceServiceClient
        : ClientBaseService, ITradeComplianceServiceClient
    {
        protected override Type HostServiceType { get; } = typeof(ITradeComplianceServiceHost);
        public TradeComplianceServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        /// <summary>
        /// TradeComplianceService attaches to this event and to StatusChanged by name through
        /// Observable.FromEventPattern, which finds them by reflection, so they must stay public
        /// instance events.
        /// </summary>
        public event EventHandler<DefaultArgs> EmbargoActivated;

        public GetStatusResponse GetStatus() => SendCommand<GetStatusResponse>();

        public DefaultResponse OnEmbargoConfirmed() => SendCommand<DefaultResponse>();

        public event EventHandler<StatusChangedArgs> StatusChanged;

        public DefaultResponse UpdateStatus() => SendCommand<DefaultResponse>();
    }
}
