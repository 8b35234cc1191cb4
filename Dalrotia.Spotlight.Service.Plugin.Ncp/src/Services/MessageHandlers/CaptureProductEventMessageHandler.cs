/*
 * Handles capture-product-event messages. When the event feature is on, it relays them to the
 * server through the communicator and then passes the request and the reply to telemetry. When the
 * feature is off, it returns a result of false without sending anything. The explicit interface
 * method routes untyped dispatch to the typed Handle, which rechecks the message id itself.
 */
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class CaptureProductEventMessageHandler : IMessageHandler<ProductEventResponse>
    {
        private readonly INcpCommunicator _communicator;
        private readonly INcpTelemetryForwarder _ncpTelemetry;
        private readonly IFeature _ebmFeature;

        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseMessageHandler>();

        public CaptureProductEventMessageHandler(INcpCommunicator communicator, IFeature ebmFeature, INcpTelemetryForwarder ncpTelemetry)
        {
            _communicator = communicator;
            _ebmFeature = ebmFeature;
            _ncpTelemetry = ncpTelemetry;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == CaptureProductEventCommand.MessageId;
        }

        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return Handle(message);
        }

        public MessageBase<ProductEventResponse> Handle(MessageBase message)
        {
            // Rechecking here covers direct callers of the typed Handle: a message with any other
            // id throws an ArgumentException naming its id and name, before the cast to
            // CaptureProductEventCommand further down is attempted.
            if (!CanHandle(message))
            {
                throw new System.ArgumentException($"Unexpected message {message.Id} {message.Name}", nameof(message));
            }

            if (_ebmFeature.IsEnabled())
            {
                _logger.Debug("Capture Product Event is enabled, sending event to server");

                var response = _communicator.SendCommand<ProductEventResponse>(message);
                // Telemetry receives the request cast to its command type along with the server
                // reply, and that reply is then returned unchanged to the caller.
                _ncpTelemetry.ReportProductEvent((CaptureProductEventCommand) message, response);

                return response;
            }

            _logger.Debug("Capture Product Event is not enabled");
            return new MessageBase<ProductEventResponse>
            {
                Result = false
            };
        }
    }
}
