/*
 * Acts as the client-side proxy for the INcpServiceHost contract, built on ClientBaseService.
 * HostServiceType tells the base class which host contract to target.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Ncp
{
    [ExportEx(typeof(INcpServiceClient))]
    internal class NcpServiceClient : ClientBaseService, INcpServiceClient
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpServiceClient>(Component.UI);

        public event EventHandler<NcpMessageUpdatedEventArgs> MessageUpdated;

        public NcpServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(INcpServiceHost);

        /// <summary>
        /// The host operation is named through nameof, so renaming SendCallbackCommand on the host
        /// interface keeps this call string in step. The reply is typed as NcpResponse of T.
        /// </summary>
        public NcpResponse<T> SendCallbackCommand<T>(NcpSendCommandArgs args)
        {
            _logger.Debug("Sending callback command: {CommandName}", args.Method);
            return SendCommand<NcpResponse<T>, T>(args, nameof(INcpServiceHost.SendCallbackCommand));
        }
    }
}
