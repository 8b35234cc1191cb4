/*
 * Forwards inbox message telemetry and message shown and closed notifications to a host service.
 * Each public method wraps a SendCommand call in a lambda and hands it, together with its
 * arguments, to the injected execution strategy, which decides when that call runs.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Services
{
    [ExportEx(typeof(INcpTelemetryServiceClient))]
    internal sealed class NcpTelemetryServiceClient : ClientBaseService, INcpTelemetryServiceClient
    {
        /// <summary>
        /// Every command from this client goes through this strategy instead of calling SendCommand
        /// directly.
        /// </summary>
        private readonly IDeferredCommunicationExecutionStrategy _executionStrategy;

        private readonly ILogger _logger =
            LoggerFactory.GetLogger<NcpTelemetryServiceClient>(Component.UI);

        public NcpTelemetryServiceClient(IClientCommunicationService communicationService,
            IDeferredCommunicationExecutionStrategy executionStrategy) :
            base(communicationService)
        {
            _executionStrategy = executionStrategy;
        }

        /// <summary>
        /// Tells the base class which host service interface these commands belong to.
        /// </summary>
        protected override System.Type HostServiceType => typeof(INcpTelemetryServiceHost);

        public void Send(NcpTelemetryArgs telemetry)
        {
            _logger.Debug("Sending NCP telemetry for message: {MessageId}", telemetry.MessageId);
            // The lambda is passed, not run, here; the command name comes from nameof, so renaming
            // this method changes the name sent.
            _executionStrategy.Execute(() => { SendCommand<DefaultResponse, NcpTelemetryArgs>(telemetry, nameof(Send)); },
                telemetry);
        }

        public void MessageShown(NcpMessageShownArgs args)
        {
            // Same pattern as Send but with no debug log entry.
            _executionStrategy.Execute(
                () => { SendCommand<DefaultResponse, NcpMessageShownArgs>(args, nameof(MessageShown)); }, args);
        }

        public void MessageClosed(NcpMessageClosedArgs args)
        {
            _executionStrategy.Execute(
                () => { SendCommand<DefaultResponse, NcpMessageClosedArgs>(args, nameof(MessageClosed)); }, args);
        }
    }
}
