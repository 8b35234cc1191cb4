/*
 * Answers alert API messages from the bridge and republishes them as two observable streams: close
 * requests as ClosingReason and display requests as DisplayAlertRequest. Handle dispatches on the
 * message type and returns a Status.Success message with Result true. An unknown type or any
 * exception yields Result false after logging. Observers are called synchronously inside Handle,
 * so an exception thrown by a subscriber also ends up as a false result. Dispose ends both
 * streams.
 */
using System;
using System.Reactive.Subjects;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Ncp.Bridge.Api;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    internal sealed class AlertApiHandler : IAlertApiHandler, IAlertApiEventSource
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AlertApiHandler>(Component.UserInterface);
        
        /// <summary>
        /// A plain Subject keeps no history, so a subscriber added after an event never sees it.
        /// </summary>
        private readonly Subject<ClosingReason> _closingFeed = new Subject<ClosingReason>();
        
        private readonly Subject<DisplayAlertRequest> _displayAlertFeed = new Subject<DisplayAlertRequest>();

        public IDisposable Subscribe(IObserver<ClosingReason> observer) => _closingFeed.Subscribe(observer);

        public IDisposable Subscribe(IObserver<DisplayAlertRequest> observer) => _displayAlertFeed.Subscribe(observer);

        public MessageBase Handle(AlertApiMessage message)
        {
            try
            {
                switch (message.Type)
                {
                    case AlertApiMessage.AlertApiType.CloseAlert:
                        return HandleCloseAlert(message.Arguments);
                    case AlertApiMessage.AlertApiType.DisplayAlert:
                        return HandleDisplayAlert(message.Arguments);
                    default:
                        _logger.Error("Unknown alert request type: {RequestType}", message.Type);
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unexpected exception thrown while processing alert API request");
            }
            
            // Reached for unknown types and for caught exceptions. Payload is left at its default.
            return new MessageBase<Status> { Result = false };
        }

        public void Dispose()
        {
            _closingFeed.Dispose();
            _displayAlertFeed.Dispose();
        }

        private MessageBase HandleCloseAlert(string args)
        {
            _logger.Information("Handling closeAlert()");
            
            // A parse failure, or an exception from ClosingReason's id check below, is caught in
            // Handle and becomes a false result.
            CloseAlertArguments arguments = CloseAlertArguments.FromJson(args);
            
            _closingFeed.OnNext(new ClosingReason(arguments.MessageId, arguments.ClosingReason));
            
            return new MessageBase<Status>
            {
                Result = true,
                Payload = Status.Success
            };
        }

        private MessageBase HandleDisplayAlert(string args)
        {
            _logger.Information("Handling displayAlert()");
            
            // JSON text "null" deserializes to null, so the next line throws, and Handle catches
            // it.
            DisplayAlertInput input = JsonConvert.DeserializeObject<DisplayAlertInput>(args);
            
            _logger.Information("Handling displayAlert() - width {Width} height {Height}", input.Width, input.Height);
            
            _displayAlertFeed.OnNext(new DisplayAlertRequest(input.Width, input.Height));
            
            return new MessageBase<Status>
            {
                Result = true,
                Payload = Status.Success
            };
        }
    }
}
