/*
 * Forwards a "message shown" notification to the NCP telemetry host. The request's display
 * context, MTS message id and telemetry properties are copied into NcpMessageShownArgs. Every
 * handled request is acknowledged with Result true and no payload.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;
using Serilog;
using static Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class TrackMessageShownMessageHandler : IMessageHandler
    {
        private readonly INcpTelemetryServiceHost _telemetry;
        private readonly ILogger _logger = GetLogger<TrackMessageShownMessageHandler>(Component.ServiceApplicationAll);

        public TrackMessageShownMessageHandler(INcpTelemetryServiceHost telemetry)
        {
            _telemetry = telemetry;
        }

        public bool CanHandle(MessageBase message)
        {
            // Both the Id and the runtime type are checked, so a message that carries this Id but
            // has a different class is declined, and the cast in Handle is valid for any message
            // that passes.
            return message.Id == TrackMessageShownRequest.MessageId && 
                   message is TrackMessageShownRequest;
        }

        public MessageBase Handle(MessageBase message)
        {
            var request = (TrackMessageShownRequest)message;

            // The @ operator makes Serilog destructure the whole request, including its
            // Properties, into structured log fields instead of logging its ToString.
            _logger.Debug("Handling track message shown request {@Request}", request);

            _telemetry.MessageShown(new NcpMessageShownArgs
            {
                DisplayContext = request.DisplayContext,
                MtsMessageId = request.MtsMessageId,
                TelemetryProperties = request.Properties
            });

            return new MessageBase<Nil>
            {
                Result = true
            };
        }
    }
}
