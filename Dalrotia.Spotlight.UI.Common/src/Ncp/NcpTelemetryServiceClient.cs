/*
 * Reports NCP message telemetry, shown events and closed events to the telemetry host. No method
 * sends directly. Each hands the execution strategy a lambda that performs the SendCommand call,
 * together with the argument object, so when or whether the call runs is up to that strategy. The
 * methods return nothing, so callers never see the host's response.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Services;
using DryIocAttributes;
using Serilog;


namespace Dalrotia.Spotlight.UI.Common.Ncp
{
    [ExportEx(typeof(INcpTelemetryServiceClient))]
    internal sealed class NcpTelemetryServiceClient : ClientBaseService, INcpTelemetryServiceClient
    {
        private readonly IDeferredCommunicationExecutionStrategy _executionStrategy;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpTelemetryServiceClient>(Component.UI);

        public NcpTelemetryServiceClient(IClientCommunicationService communicationService,
                                         IDeferredCommunicationExecutionStrategy executionStrategy)
            : base(communicationService)
        {
            _executionStrategy = executionStrategy;
        }

        protected override Type HostServiceType => typeof(INcpTelemetryServiceHost);

        public void Send(NcpTelemetryArgs telemetry)
        {
            _logger.Debug("Sending NCP telemetry for message: {MessageId}", telemetry.MessageId);
            // The lambda captures telemetry for the eventual send; the same object is also given
            // to the strategy as a separate argument.
            _executionStrategy.Execute
            (
                () => SendCommand<DefaultResponse, NcpTelemetryArgs>(telemetry, nameof(INcpTelemetryService.Send)),
                telemetry
            );
        }

        /// <summary>
        /// Uses the same deferred pattern as Send, without a log line first.
        /// </summary>
        public void MessageShown(NcpMessageShownArgs args)
        {
            _executionStrategy.Execute
            (
                () => SendCommand<DefaultResponse, NcpMessageShownArgs>
                (args, nameof(INcpTelemetryService.MessageShown)),
                args
            );
        }

        public void MessageClosed(NcpMessageClosedArgs args)
        {
            _executionStrategy.Execute
            (
                () => SendCommand<DefaultResponse, NcpMessageClosedArgs>
                (args, nameof(INcpTelemetryService.MessageClosed)),
                args
            );
        }
    }
}
