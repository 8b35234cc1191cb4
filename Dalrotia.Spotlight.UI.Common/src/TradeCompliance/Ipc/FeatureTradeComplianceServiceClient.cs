/*
 * IPC client for the feature trade compliance host service: GetStatus sends its arguments through
 * the base class's SendCommand and returns the typed response.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.TradeCompliance.Ipc
{
    [ExportEx(typeof(IFeatureTradeComplianceServiceClient))]
    public sealed class FeatureTradeComplianceServiceClient
        : ClientBaseService, IFeatureTradeComplianceServiceClient
    {
        /// <summary>
        /// Selects the host interface that the base class sends these commands to.
        /// </summary>
        protected override Type HostServiceType { get; } = typeof(IFeatureTradeComplianceServiceHost);
        public FeatureTradeComplianceServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        public event EventHandler<FeatureStatusChangedArgs> StatusChanged;

        public GetFeatureStatusResponse GetStatus(GetFeatureStatusArgs args) =>
            SendCommand<GetFeatureStatusResponse>(args);
    }
}
