/*
 * Adds eight fields of the locally stored MC record for the ping's message id to the NCP ping,
 * under keys "N" through "U".
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class McRecordParamsProvider : IPingParamsProvider
    {
        private readonly INcpStorage _ncpStorage;

        public McRecordParamsProvider(INcpStorage ncpStorage)
        {
            _ncpStorage = ncpStorage;
        }

        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            // Reads INcpStorage directly rather than going through the communicator. A null
            // MCRecord store and an unknown message id both lead to the fallback below.
            var message = _ncpStorage.MCRecord?.GetMCRecord(args.MessageId);
            if (message != null)
            {
                return new Dictionary<string, string>
                {
                    ["N"] = message.MessageEvaluatorName,
                    ["O"] = message.MessageEvaluatorVersion.ToString(),
                    ["P"] = message.MessageCampaignId,
                    ["Q"] = message.MessageRunNumber,
                    ["R"] = message.MessagePSN,
                    ["S"] = message.MessageCampaignMode,
                    ["T"] = message.MessageVariant,
                    ["U"] = message.MessageInboxOwner
                };
            }
            // The fallback lists the same eight keys with null values, so every ping has the same
            // set of keys whether or not a record was found.
            return new Dictionary<string, string>
            {
                ["N"] = null,
                ["O"] = null,
                ["P"] = null,
                ["Q"] = null,
                ["R"] = null,
                ["S"] = null,
                ["T"] = null,
                ["U"] = null
            };
        }
    }
}
