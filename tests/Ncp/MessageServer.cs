using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Dalrotia.Oxygen.MtsClient.Model;
using Newtonsoft.Json;

namespace Spotlight.Tests.Ncp
{
    /// <summary>
    /// What the message server hands out: the platform bridge and an evaluator script (packed as
    /// it packs them) and the manifest that names them.
    /// </summary>
    internal static class MessageServer
    {
        public const string EvaluatorName = "campaigns";
        public const int EvaluatorVersion = 4;
        public const int BridgeVersion = 2;
        public const long ContentDate = 1700000000000;

        /// <summary>The bridge keeps the message id itself and sends every other call to the engine.</summary>
        public const string Bridge = @"
var PlatformBridge = {
    processSync: function (api, args) {
        if (api === 'setMessageId') { PlatformBridge.messageId = args.messageId; return { status: 0 }; }
        return JSON.parse(NCP.ProcessSync(api, JSON.stringify(args)));
    }
};";

        /// <summary>
        /// Stores each synced message as a script message; when one is due it is shown at once if it
        /// is a renewal message that has not expired.
        /// </summary>
        public const string Evaluator = @"
function Evaluator() {}
Evaluator.prototype.syncMTSRecord = function (message, manifest) {
    var mts = JSON.parse(message);
    var details = JSON.parse(manifest).messageManifestList.filter(function (m) { return m.messageMtsId === mts.MessageId; })[0];
    return PlatformBridge.processSync('saveMessage', {
        messageId: mts.MessageId,
        messageCampaignId: mts.Metadata._cid,
        messageState: mts.State,
        messageMode: 'NCP_SCRIPT',
        messageCategory: details.messageCategory,
        messageEnabledState: true,
        messageEvaluatorName: details.messageHandler.evaluatorReference.evaluatorName,
        messageEvaluatorVersion: details.messageHandler.evaluatorReference.version,
        messageScheduleStartDate: 1700000000,
        messageBody: JSON.stringify({ personalization: { payloadPSNQueryResult: [{ payload: { event_name: 'renewal_offer' } }] } })
    }).status;
};
Evaluator.prototype.executeMCRecord = function (messageId) {
    var record = PlatformBridge.processSync('findMessageList', { messageId: messageId }).mcRecordList[0];
    if (record.messageCategory !== 'renewal' || record.messageState === 'expired') { return 2; }
    return PlatformBridge.processSync('executeImmediately', { messageId: messageId }).status;
};";

        public static Message Mts(string id, string state, string campaign) =>
            new Message { MessageId = id, State = state, Metadata = new Dictionary<string, string> { { "_cid", campaign }, { "_v", "1" } } };

        /// <summary>Queues the manifest for the messages (each with its category) and the two downloads it names.</summary>
        public static void QueueSync(NcpEngine engine, params (string MtsId, string Category)[] messages) =>
            QueueSync(engine, false, messages);

        /// <summary>As above; with corruptEvaluator the evaluator download differs from its digest.</summary>
        public static void QueueSync(NcpEngine engine, bool corruptEvaluator, params (string MtsId, string Category)[] messages)
        {
            var bridge = NcpPackages.Build($"platformbridge_{BridgeVersion}", $"{ContentDate}", ("platformbridge.js", Bridge));
            var evaluator = NcpPackages.Build($"{EvaluatorName}_{EvaluatorVersion}", $"{ContentDate}", ("evaluator.js", Evaluator));
            // The engine asks for the manifest of each message on its own.
            foreach (var (mtsId, category) in messages)
            {
                var manifest = new
                {
                    messageMtsId = mtsId,
                    messageId = "ncp-" + mtsId,
                    messageCategory = category,
                    messageHandler = new
                    {
                        evaluatorReference = new
                        {
                            evaluatorUrl = "https://cdn.test/evaluator", evaluatorName = EvaluatorName, version = EvaluatorVersion,
                            contentLength = evaluator.Length, contentDigest = NcpPackages.Digest(evaluator), contentDate = ContentDate
                        },
                        bridgeReference = new
                        {
                            bridgeUrl = "https://cdn.test/bridge", version = BridgeVersion,
                            contentLength = bridge.Length, contentDigest = NcpPackages.Digest(bridge), contentDate = ContentDate
                        }
                    }
                };
                var json = JsonConvert.SerializeObject(new { requestStatus = new { status = 0 }, messageManifestList = new[] { manifest } });
                engine.Server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
            }

            engine.Server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(bridge) });
            var downloaded = (byte[])evaluator.Clone();
            downloaded[downloaded.Length / 2] ^= corruptEvaluator ? (byte)1 : (byte)0;
            engine.Server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(downloaded) });
        }
    }
}
