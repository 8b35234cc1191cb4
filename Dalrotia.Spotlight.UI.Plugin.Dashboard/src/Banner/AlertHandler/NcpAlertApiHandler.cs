/*
 * Answers alert API messages that arrive over the native bridge. Process dispatches on the message
 * type. A close-alert request is parsed from JSON, raised synchronously as CloseAlertInvoked, and
 * answered with the Result the subscribers left on the event args. Unknown types, and any
 * exception, including one thrown by a subscriber, become a reply with Result false.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Ncp.Bridge.Api;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler
{
    internal sealed class NcpAlertApiHandler : INcpAlertApiHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpAlertApiHandler>();

        public event EventHandler<CloseAlertEventArgs> CloseAlertInvoked;

        public MessageBase Process(AlertApiMessage args)
        {
            try
            {
                switch (args.Type)
                {
                    case AlertApiMessage.AlertApiType.CloseAlert:
                        return HandleCloseAlert(args.Arguments);
                    default:
                        _logger.Error("Unknown alert request type: {RequestType}", args.Type);
                        return new MessageBase<Status>
                        {
                            Result = false
                        };
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unexpected exception thrown while processing alert API request");
                return new MessageBase<Status>
                {
                    Result = false
                };
            }
        }

        private MessageBase HandleCloseAlert(string args)
        {
            _logger.Information("Handling closeAlert()");

            var arguments = CloseAlertArguments.FromJson(args);

            var eventArgs = new CloseAlertEventArgs(arguments.MessageId, arguments.ClosingReason);
            // Subscribers run on this thread before the reply is built, so they must set Result
            // before returning; with no subscribers the payload is default(Status).
            CloseAlertInvoked?.Invoke(this, eventArgs);

            return new MessageBase<Status>
            {
                Result = true,
                Payload = eventArgs.Result
            };
        }
    }
}
