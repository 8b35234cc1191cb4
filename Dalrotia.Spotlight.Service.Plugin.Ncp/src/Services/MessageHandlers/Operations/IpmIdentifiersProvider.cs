/*
 * Collects IPM identifiers for an NCP message as a string dictionary. GetIdentifiers merges two
 * independent sources. One is the campaign and variant ids from the message's record, fetched from
 * the NCP service with a GetMCRecordMessage command. The other is the session id that the session
 * host holds for the message and display context. Each source adds its entries only when it yields
 * a value, so the result holds three, two, one or no entries. Failures while fetching the record
 * are logged and treated as an absent record rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    [ExportEx(typeof(IIpmIdentifiersProvider))]
    internal sealed class IpmIdentifiersProvider : IIpmIdentifiersProvider
    {
        private readonly IMessageSessionHost _sessionHost;
        private readonly INcpCommunicator _communicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IpmIdentifiersProvider>();

        public IpmIdentifiersProvider(IMessageSessionHost sessionHost, 
                                      INcpCommunicator communicator)
        {
            _sessionHost = sessionHost;
            _communicator = communicator;
        }

        public IReadOnlyDictionary<string, string> GetIdentifiers(MessageId ncpMessageId, 
                                                                              DisplayContext displayContext)
        {
            // The two sources use distinct keys, so ToDictionary meets no duplicate here; with no
            // record and no session the dictionary is simply empty.
            return GetIpmCampaignProperties(ncpMessageId)
                  .Concat(GetIpmId(ncpMessageId, displayContext))
                  .ToDictionary(x => x.Item1, x => x.Item2);
        }

        private IEnumerable<(string, string)> GetIpmCampaignProperties(MessageId id)
        {
            var result = GetRecord(id);

            // When the record is missing, neither campaign key is added, rather than adding them
            // with empty values.
            return result.Match(record => new[]
                                          {
                                              ("x-ipm_campaign_id", record.MessageCampaignId),
                                              ("x-ipm_variant_id", record.MessageVariant)
                                          },
                                 Enumerable.Empty<(string, string)>);
        }

        private IEnumerable<(string, string)> GetIpmId(MessageId id, DisplayContext displayContext)
        {
            // The message id is passed in its string form, the same form used for the record
            // request below.
            var result = _sessionHost.GetSessionId(id.ToString(), displayContext);

            return result.Match(sessionId => new[] { ("x-ipm_id", sessionId.Id) },
                                 Enumerable.Empty<(string, string)>);
        }

        private Maybe<MCRecordData> GetRecord(MessageId id)
        {
            try
            {
                var response = _communicator.SendCommand<MCRecordData>(new GetMCRecordMessage()
                {
                    NCPMessageId = id.ToString()
                });

                // A response counts only when it is non-null, carries a payload and reports
                // success; any other case is logged with its result, null when there was no
                // response, and falls back to None.
                if (response?.Payload != null && response.Result)
                {
                    return response.Payload;
                }

                _logger.Warning("Failed to get the record for ncp message {NcpMessageId}. Result: {Result}", id, response?.Result);

                return Maybe.None;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get the record for ncp message {NcpMessageId}", id);

                return Maybe.None;
            }
        }
    }
}
