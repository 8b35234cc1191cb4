/*
 * Turns NCP message actions, suppressions and product-event results into in-product-message events
 * on the event tracker, each built from a trigger named "ncp" with a map of string parameters.
 * Click and suppression events share GetParameters, which merges the base properties, the open
 * session id from IMessageSessionHost and the display context. GetBaseProperties fetches the
 * message's MC record over the communicator on every call, and falls back to the message id alone
 * when that fetch fails. Blank ids or actions are logged and dropped rather than thrown.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Functional;
    using Dalrotia.Oxygen.Ncp;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Oxygen.Ncp.Rest.Models;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Core.Telemetry;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
    using global::DryIocAttributes;
    using Serilog;
    using Guard = Dalrotia.Common.Guards.Guard;

    [ExportEx(typeof(INcpTelemetryForwarder), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(INcpTelemetryPropertyProvider), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class NcpTelemetryForwarder : INcpTelemetryForwarder, INcpTelemetryPropertyProvider
    {
        private readonly IEventTracker _eventTracker;
        private readonly INcpCommunicator _communicator;
        private readonly IMessageSessionHost _sessionHost;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpTelemetryForwarder>();

        public NcpTelemetryForwarder(IEventTracker eventTracker, INcpCommunicator communicator, IMessageSessionHost sessionHost)
        {
            _eventTracker = eventTracker;
            _communicator = communicator;
            _sessionHost = sessionHost;
        }

        /// <summary>
        /// Both strings are checked here rather than guarded, so a bad caller only produces a
        /// warning and no event.
        /// </summary>
        public void Send(string ncpMessageId, string action, bool succeeded, DisplayContext displayContext)
        {
            if (string.IsNullOrWhiteSpace(ncpMessageId))
            {
                _logger.Warning("NcpMessageId null");
                return;
            }
            if (string.IsNullOrWhiteSpace(action))
            {
                _logger.Warning("Action null");
                return;
            }
            var parameters = GetParameters(ncpMessageId, succeeded, displayContext);
            var message = new InProductMessage(Trigger.Create("ncp", parameters));
            _eventTracker.InProductMessageClicked(message, action);
        }

        /// <summary>
        /// Success starts from response.Result and can only be lowered, by the HTTP status or by
        /// the request status. For example, a true result with status 204 stays true, and 302 turns
        /// it false. A status of 200 with a request status other than Ok also turns it false. Only
        /// response is guarded.
        /// </summary>
        public void ReportProductEvent(CaptureProductEventCommand request, MessageBase<ProductEventResponse> response)
        {
            Guard.NotNull(response, nameof(response));
            var succeed = response.Result;
            var parameters = new Dictionary<string, string>
            {
                ["EventName"] = request.EventName
            };
            if (request.OptionalPayload != null)
            {
                parameters.Add("Payload", request.OptionalPayload.ToString());
            }

            // HTTP and request status entries are added only when the call succeeded and returned
            // a payload, so a failed call reports just the event name, the optional payload and
            // Succeeded.
            if (response.Result && response.Payload != null)
            {
                parameters.Add("HttpStatus", ((int)response.Payload.StatusCode).ToString("D"));
                if (succeed)
                {
                    if ((int)response.Payload.StatusCode < 200 || (int)response.Payload.StatusCode >= 300)
                    {
                        succeed = false;
                    }
                }

                if (response.Payload.RequestStatus != null)
                {
                    if (succeed && response.Payload.RequestStatus.Status != ProductEventResponseStatus.Ok)
                    {
                        succeed = false;
                    }
                    parameters.Add("RequestStatus", ((int)response.Payload.RequestStatus.Status).ToString("D"));
                    parameters.Add("RequestId", response.Payload.RequestStatus.RequestId);
                }
            }
            // Holds the final flag as the text "True" or "False"; none of the keys added above is
            // Succeeded, so Add does not throw here.
            parameters.Add("Succeeded", succeed.ToString());

            var message = new InProductMessage(Trigger.Create("ncp", parameters));
            _eventTracker.InProductMessageEventSent(message);
        }

        /// <summary>
        /// Extra pairs are written with the indexer, so they overwrite base entries of the same
        /// name, including Succeeded, which GetParameters sets to "False" here. If two extra pairs
        /// share a key, the later one wins.
        /// </summary>
        public void Suppress(string ncpMessageId, DisplayContext displayContext, IEnumerable<(string, string)> additionalParams)
        {
            if (string.IsNullOrWhiteSpace(ncpMessageId))
            {
                _logger.Warning("NcpMessageId null");
                return;
            }
            var parameters = GetParameters(ncpMessageId, false, displayContext);
            if (additionalParams != null)
            {
                foreach (var p in additionalParams)
                {
                    parameters[p.Item1] = p.Item2;                    
                }
            }
            var message = new InProductMessage(Trigger.Create("ncp", parameters));
            _eventTracker.InProductMessageSuppressed(message);
        }

        /// <summary>
        /// MtsMessageId is always returned, and the five record fields are added only when
        /// GetRecord yields a record. No keys overlap, so ToDictionary does not throw on
        /// duplicates.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetBaseProperties(string ncpMessageId)
        {
            var baseProperties = new Dictionary<string, string>
            {
                ["MtsMessageId"] = ncpMessageId
            };
            return GetRecord(ncpMessageId).Match(record =>
            {
                var result = baseProperties.Concat(
                    new Dictionary<string, string>
                    {
                        ["CampaignId"] = record.MessageCampaignId,
                        ["Variant"] = record.MessageVariant,
                        ["Category"] = record.MessageCategory,
                        ["ContentId"] = record.MessageContentId,
                        ["ContentVersion"] = record.MessageContentVersion.ToString()
                    });
                return result.ToDictionary(x => x.Key, x => x.Value);
            },
            () => baseProperties);
        }

        /// <summary>
        /// The session id falls back to "n/a" when no session is open, such as after the message
        /// was closed. The added keys Id, Type and Succeeded are not among the base property keys,
        /// so the merge keeps one entry per key.
        /// </summary>
        private Dictionary<string, string> GetParameters(string ncpMessageId, bool succeeded, DisplayContext displayContext)
        {
            var sessionId = _sessionHost.GetSessionId(ncpMessageId, displayContext).Select(x => x.Id).ValueOr("n/a");

            var parameters = GetBaseProperties(ncpMessageId).Concat(
                new Dictionary<string, string>
                {
                    ["Id"] = sessionId,
                    ["Type"] = displayContext.ToString(),
                    ["Succeeded"] = succeeded.ToString()
                });

            return parameters.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Any failure, whether a false result, a null payload or an exception from the
        /// communicator, is logged and becomes none, so the telemetry still goes out with the base
        /// id alone.
        /// </summary>
        private Maybe<MCRecordData> GetRecord(string ncpMessageId)
        {
            try
            {
                var response = _communicator.SendCommand<MCRecordData>(new GetMCRecordMessage { NCPMessageId = ncpMessageId });
                if (response.Result && response.Payload != null)
                {
                    return response.Payload;
                }
                else
                {
                    _logger.Warning("Failed to get MCRecord for message {MessageId}", ncpMessageId);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to add message properties to notification telemetry");
            }
            return Maybe.None;
        }
    }
}
