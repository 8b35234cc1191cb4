using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.Ncp
{
    public class NcpEngineTests : IDisposable
    {
        private readonly NcpEngine _engine = new NcpEngine();

        public void Dispose() => _engine.Dispose();

        private INcpStorage Storage => _engine.Resolve<INcpStorage>();

        private MessageBase<Nil> Run(ScheduleTaskData.ScheduleType type, string payload = null) =>
            _engine.Ncp.SendCommand<Nil>(new ExecuteTaskMessage { ScheduleTaskData = new ScheduleTaskData { Type = type, Payload = payload } });

        private MessageBase<Nil> Display(string messageId) =>
            Run(ScheduleTaskData.ScheduleType.AlertDisplay, new SchedulerData { MessageId = messageId }.ToString());

        private MessageBase<Nil> Sync(params (string Id, string State, string Category)[] messages)
        {
            _engine.Mts.Messages.AddRange(messages.Select(m => MessageServer.Mts(m.Id, m.State, "c-9")));
            MessageServer.QueueSync(_engine, messages.Select(m => (m.Id, m.Category)).ToArray());
            return Run(ScheduleTaskData.ScheduleType.MessageSync);
        }

        private void Save(string id, string mode, bool enabled = true, int priority = 0, long start = 0, long expires = 0) =>
            Assert.True(_engine.Ncp.SendCommand<Nil>(new SaveMessage
            {
                Data = new MCRecordData
                {
                    MessageId = id, MessageMode = mode, MessageEnabledState = enabled, MessageCategoryPriority = priority,
                    MessageScheduleStartDate = start, MessageExpirationTimeStamp = expires, MessageCampaignId = "c-9", MessageContentVersion = 3
                }
            }).Result);

        [Fact]
        public void SyncedMessageIsStoredByItsEvaluatorScript()
        {
            Assert.True(Sync(("m-1", "new", "renewal")).Result);

            var record = Storage.MCRecord.GetMCRecord("m-1");
            Assert.Equal(("c-9", "renewal", "NCP_SCRIPT"), (record.MessageCampaignId, record.MessageCategory, record.MessageMode));
            Assert.True(Storage.MessageStore.Exists("m-1"));
            var outcome = Assert.Single(_engine.Product.Received.OfType<MtsSyncOutcomeMessage>());
            Assert.Equal(MtsSyncOutcome.Success, outcome.Outcome);
            Assert.Equal("c-9", Assert.Single(outcome.CampaignIds).Id);
        }

        [Fact]
        public void StorageLimitOfSomeGigabytesAsTheServiceStoresItLetsTheSyncRun()
        {
            // The service plug-in stores the configured limit as a long.
            _engine.Config.SetConfig(OxygenConfigNames.MaxStorageSizeMB, 4096L);

            Assert.True(Sync(("m-1", "new", "renewal")).Result);

            Assert.True(Storage.MessageStore.Exists("m-1"));
        }

        [Fact]
        public void UnchangedMessageIsNotSyncedAgain()
        {
            Assert.True(Sync(("m-1", "new", "renewal")).Result);
            var requests = _engine.Server.Bodies.Count;

            Assert.True(Run(ScheduleTaskData.ScheduleType.MessageSync).Result);

            Assert.Equal(requests, _engine.Server.Bodies.Count);
            Assert.Equal(new DateTimeOffset?[] { null, _engine.Mts.Fetches[0].Answered }, _engine.Mts.Fetches.Select(f => f.Since));
            Assert.Equal(MtsSyncOutcome.NothingNewToSync, _engine.Product.Received.OfType<MtsSyncOutcomeMessage>().Last().Outcome);
        }

        [Fact]
        public void DownloadThatDiffersFromItsDigestFailsTheSync()
        {
            _engine.Mts.Messages.Add(MessageServer.Mts("m-1", "new", "c-9"));
            MessageServer.QueueSync(_engine, true, ("m-1", "renewal"));

            Assert.False(Run(ScheduleTaskData.ScheduleType.MessageSync).Result);

            Assert.False(Storage.MCRecord.Exists("m-1"));
            Assert.False(Storage.EvaluatorStorage.Exists(MessageServer.EvaluatorName, MessageServer.EvaluatorVersion));
            Assert.Equal(MtsSyncOutcome.Exception, Assert.Single(_engine.Product.Received.OfType<MtsSyncOutcomeMessage>()).Outcome);
        }

        [Fact]
        public void DueScriptMessageWhoseConditionHoldsIsShownAtOnce()
        {
            Sync(("m-1", "new", "renewal"));

            Assert.True(Display("m-1").Result);

            var shown = _engine.Product.WaitFor<DisplayNotificationMessage>(m => m.MtsMessageID == "m-1");
            Assert.True(shown.IsEventBasedMessage);
            Assert.Equal(("renewal_offer", "renewal"), (shown.EventName, shown.MessageCategory));
        }

        [Fact]
        public async Task ScriptConditionDecidesWhetherItsCommandRuns()
        {
            Assert.True(Sync(("m-2", "new", "security"), ("m-3", "expired", "renewal")).Result);
            var evaluator = _engine.Resolve<INcpEvaluator>();

            async Task<int> Execute(string id) =>
                Convert.ToInt32(await evaluator.ExecuteAsync(MessageServer.EvaluatorName, MessageServer.EvaluatorVersion, NcpEvaluatorNames.ExecuteMCRecord, new[] { id }, id));

            Assert.Equal(2, await Execute("m-2"));
            Assert.Equal(2, await Execute("m-3"));
            Assert.Empty(_engine.Product.Received.OfType<DisplayNotificationMessage>());
            await Assert.ThrowsAsync<NcpEvaluatorException>(() => evaluator.ExecuteAsync("other", 1, NcpEvaluatorNames.ExecuteMCRecord, new[] { "m-2" }));
        }

        [Fact]
        public void DueMessageThatIsNoScriptIsHandedToTheProductAndAnUnknownOneFails()
        {
            Save("a-1", "ALERT");

            Assert.True(Display("a-1").Result);
            var shown = Assert.Single(_engine.Product.Received.OfType<DisplayNotificationMessage>());
            Assert.Equal("a-1", shown.MtsMessageID);
            Assert.False(shown.IsEventBasedMessage);

            Assert.False(Display("unknown").Result);
            Assert.False(Display(null).Result);
        }

        [Fact]
        public void DownloadedScriptOfAMessageRunsItsCommand()
        {
            var script = "PlatformBridge.processSync('executeImmediately', { messageId: PlatformBridge.messageId });";
            var package = NcpPackages.Build("c-9_3", "1700000000000", ("message_script.js", script));
            Sync(("m-1", "new", "renewal"));
            var record = Storage.MCRecord.GetMCRecord("m-1");
            record.MessageContentVersion = 3;
            Storage.MCRecord.SaveMCRecord(record);
            DownloadMessage Download(int digestOf) => new DownloadMessage
            {
                Data = new FileStorage { Name = "m-1", Uri = "https://cdn.test/m-1", ContentLength = package.Length, ContentDigest = NcpPackages.Digest(package.Take(digestOf).ToArray()) },
                Password = "c-9_3",
                Salt = "1700000000000"
            };

            _engine.Server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(package) });
            Assert.False(_engine.Ncp.SendCommand<Nil>(Download(package.Length - 1)).Result);
            Assert.False(Storage.ResourceStorage.Exists("m-1", 3));

            _engine.Server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(package) });
            Assert.True(_engine.Ncp.SendCommand<Nil>(Download(package.Length)).Result);

            var output = JObject.Parse(_engine.Resolve<INativeBridge>().ProcessSync("executeScript", "{\"messageId\":\"m-1\"}"));
            Assert.Equal((int)Status.Success, (int)output["status"]);
            Assert.Equal("m-1", _engine.Product.Received.OfType<DisplayNotificationMessage>().Single().MtsMessageID);
        }

        [Fact]
        public void PackageIsReadOnlyWithItsKeyAndWhenEveryFileMatchesItsSignature()
        {
            var parser = _engine.Resolve<INcpPackageParser>();
            ValidationResult Parse(byte[] package, string salt = "1700000000000")
            {
                var path = Path.Combine(_engine.Config.StoragePath, Path.GetRandomFileName());
                File.WriteAllBytes(path, package);
                return parser.ValidateAndParse(new FileInfo(path), "p_1", salt, out _);
            }

            var files = new[] { ("a.js", "var a = 1;") };
            Assert.Equal(ValidationResult.Success, Parse(NcpPackages.Build("p_1", "1700000000000", files)));
            Assert.Equal(ValidationResult.EncryptionKeyError, Parse(NcpPackages.Build("p_1", "1700000000000", files), "1700000000001"));
            Assert.Equal(ValidationResult.UnauthorizedFileError, Parse(NcpPackages.Pack("p_1", "1700000000000", files, new[] { ("a.js", "var a = 2;") }, true)));
            Assert.Equal(ValidationResult.FileCountError, Parse(NcpPackages.Pack("p_1", "1700000000000", files, new[] { ("a.js", ""), ("b.js", "") }, true)));
            Assert.Equal(ValidationResult.MissingSignatureError, Parse(NcpPackages.Pack("p_1", "1700000000000", files, files, false)));
        }

        [Fact]
        public void NextScheduledMessageIsTheEnabledNonInboxOneOfLowestPriorityThenEarliestStart()
        {
            Save("a", "ALERT", priority: 2, start: 100);
            Save("b", "ALERT", priority: 1, start: 300);
            Save("c", "ALERT", priority: 1, start: 200);
            Save("d", "inbox", priority: 0, start: 50);
            Save("e", "ALERT", enabled: false, priority: 0, start: 10);
            Save("f", "ALERT", priority: 0);

            var next = Storage.SchedulerRecord.SchedulerData;

            Assert.Equal("c", next.MessageId);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(200), next.MessageDueTime);
        }

        [Fact]
        public void PurgeRemovesExpiredMessagesAndKeepsThoseWithoutExpiry()
        {
            Save("old", "ALERT", expires: DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeMilliseconds());
            Save("never", "ALERT");
            Save("later", "ALERT", expires: DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds());

            Assert.True(Run(ScheduleTaskData.ScheduleType.Purge).Result);

            Assert.Equal(new[] { "later", "never" }, Storage.MCRecord.FindMCRecordList(new System.Collections.Generic.Dictionary<string, object>()).Select(r => r.MessageId).OrderBy(i => i));
        }

        [Fact]
        public void FailedTelemetryIsKeptForRetryUntilTheRetryLimit()
        {
            _engine.Config.MaxTelemetryRetryCount = 1;
            _engine.Server.Default = () => new HttpResponseMessage(HttpStatusCode.InternalServerError);
            var telemetry = new TelemetryMessage { MessageId = "t-1", NcpTelemetryDomain = "https://telemetry.test", Resource = "/events", Headers = new System.Collections.Generic.List<HttpHeaderItem>(), Payload = "{\"shown\":1}" };

            Assert.True(_engine.Ncp.SendCommand<Nil>(new NcpServerCallMessage { TelemetryMessage = telemetry }).Result);
            Assert.Equal(1, Storage.TelemetryRecord.Get("t-1").RetryCount);
            Assert.Equal("{\"shown\":1}", _engine.Server.Bodies.Last());

            Assert.True(Run(ScheduleTaskData.ScheduleType.NcpTelemetry).Result);
            Assert.False(Storage.TelemetryRecord.Exists("t-1"));

            _engine.Server.Default = () => new HttpResponseMessage(HttpStatusCode.OK);
            telemetry.MessageId = "t-2";
            _engine.Ncp.SendCommand<Nil>(new NcpServerCallMessage { TelemetryMessage = telemetry });
            Assert.False(Storage.TelemetryRecord.Exists("t-2"));
        }

        [Fact]
        public void BridgeAnswersEveryCallWithAStatus()
        {
            var bridge = _engine.Resolve<INativeBridge>();
            int StatusOf(string api, string args) => (int)JObject.Parse(bridge.ProcessSync(api, args))["status"];
            Save("a-1", "INBOX");

            Assert.Equal((int)Status.ApiNull, StatusOf("", "{}"));
            Assert.Equal((int)Status.UnsupportedApi, StatusOf("noSuchApi", "{}"));
            Assert.Equal((int)Status.EmptyInputArgs, StatusOf("saveMessage", ""));
            Assert.Equal((int)Status.InputArgsInBadFormat, StatusOf("saveMessage", "{no json"));
            Assert.Equal((int)Status.IdDoesNotExist, StatusOf("saveLocalInboxMessageState", "{\"messageId\":\"none\",\"messageState\":\"read\"}"));
            Assert.Equal((int)Status.Success, StatusOf("SaveLocalInboxMessageState", "{\"messageId\":\"a-1\",\"messageState\":\"read\"}"));

            var found = JObject.Parse(bridge.ProcessSync("findMessageList", "{\"messageId\":\"a-1\",\"messageCategory\":\"\"}"));
            Assert.Equal(new[] { "status", "mcRecordList" }, found.Properties().Select(p => p.Name));
            Assert.Equal("read", (string)found["mcRecordList"][0]["messageState"]);

            var answer = new TaskCompletionSource<string>();
            bridge.ProcessAsync("noSuchApi", "{}", (NativeBridgeCallback)(result => answer.SetResult(result)));
            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal((int)Status.UnsupportedApi, (int)JObject.Parse(answer.Task.Result)["status"]);
        }
    }
}
