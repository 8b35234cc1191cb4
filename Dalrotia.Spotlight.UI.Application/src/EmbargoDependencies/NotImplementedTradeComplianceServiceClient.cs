/*
 * Trade compliance client with no real backend: status queries throw NotImplementedException,
 * confirming an embargo reports success, and this class never raises either event.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using System;

namespace Dalrotia.Spotlight.UI.Application.EmbargoDependencies
{
    public class NotImplementedTradeComplianceServiceClient : ITradeComplianceServiceClient
    {
        public event EventHandler<DefaultArgs> EmbargoActivated;
        public event EventHandler<StatusChangedArgs> StatusChanged;

        public GetStatusResponse GetStatus()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns DefaultResponse.Ok with no side effects, so callers see confirmation succeed.
        /// </summary>
        public DefaultResponse OnEmbargoConfirmed()
        {
            return DefaultResponse.Ok;
        }
    }
}
