/*
 * Wraps the NCP service client for the UI. Each fetch or update builds one NCP command, sends it
 * synchronously through SendCallbackCommand and turns any failure into an empty value.
 * Message-update notifications from the client are raised again as this service's MessageUpdated
 * event, carrying only their data. The constructor subscribes to the client event and also gives
 * this class's logger to the Oxygen configuration, so the service has to exist before any updates
 * are expected.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Common;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    internal sealed class NcpService : INcpService
    {
        private readonly INcpServiceClient _ncp;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpService>(Component.UI);
        
        public NcpService(INcpServiceClient ncp, IOxygenConfiguration config)
        {
            _ncp = ncp;

            _ncp.MessageUpdated += OnMessageUpdated;
            config.Logger = _logger;
        }

        public event System.EventHandler<MessageUpdatedEventArgs> MessageUpdated;

        public IEnumerable<MCRecordData> FetchRecords()
        {
            var message = new GetMessageList { Query = new Dictionary<string, object>() };
            var response = _ncp.SendCallbackCommand<List<MCRecordData>>(new NcpSendCommandArgs { Message = message });
            // A non-Ok transport response, a missing message or a false Result all give an empty
            // sequence. A successful reply with a null payload is also mapped to empty, so callers
            // never receive null.
            return response.Response != EResponse.Ok
                   || response.Message == null
                   || response.Message.Result == false
                ? Enumerable.Empty<MCRecordData>()
                : response.Message.Payload ?? Enumerable.Empty<MCRecordData>();
        }

        public Maybe<MCRecordData> FetchRecord(string messageId)
        {
            var message = new GetMCRecordMessage { NCPMessageId = messageId };
            var response = _ncp.SendCallbackCommand<MCRecordData>(new NcpSendCommandArgs { Message = message });
            // Uses the same failure checks as FetchRecords but returns Maybe.None, and a
            // successful payload is returned through the implicit conversion to Maybe.
            return response.Response != EResponse.Ok
                   || response.Message == null
                   || response.Message.Result == false
                ? Maybe<MCRecordData>.None
                : response.Message.Payload;
        }

        public bool UpdateMessageState(MessageId id, string state)
        {
            var message = new UpdateMessage
            {
                NcpMessageId = id.Id,
                EntityId = id.Owner,
                MessageState = state,
                InboxType = id.Type
            };

            var response = _ncp.SendCallbackCommand<Nil>(new NcpSendCommandArgs { Message = message });
            // Success needs all three conditions: an Ok transport response, a message, and a true
            // Result. The Nil payload is ignored.
            return response.Response == EResponse.Ok
                && response.Message != null
                && response.Message.Result;
        }

        private void OnMessageUpdated(object sender, NcpMessageUpdatedEventArgs args)
        {
            _logger.Debug("Recieved OnMessageUpdated with args {@MessageUpdatedEventArgs}", args.Data);
            MessageUpdated?.Invoke(this, args.Data);
        }
    }
}
