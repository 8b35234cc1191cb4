using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.EndpointProtection;
using MessageRpc.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.EndpointProtection
{
    /// <summary>
    /// The SDK objects of 002 talking to a service end on this machine over the MessageRpc pipe.
    /// </summary>
    [Collection(Spotlight.Tests.Antivirus.EngineCollection.Name)]
    public class EndpointProtectionSdkTests : IDisposable
    {
        private readonly Server _service = new Server(EppClient.PipeName);
        private readonly ServiceQuarantine _quarantine = new ServiceQuarantine();
        private readonly ServiceRecorder _recorder = new ServiceRecorder();
        private readonly Client _client;

        public EndpointProtectionSdkTests()
        {
            _service.Register<IQuarantine>(_quarantine);
            _service.Register<IMessageRecorder>(_recorder);
            _service.Start();
            _client = new Client();
        }

        public void Dispose()
        {
            _client.Dispose();
            _service.Dispose();
        }

        [Fact]
        public void Calls_are_answered_by_the_service_and_its_events_come_back()
        {
            var quarantine = new Quarantine(_client);
            var added = new ManualResetEventSlim();
            QuarantineItem addedItem = default;
            quarantine.OnItemAdded += (sender, item) => { addedItem = item; added.Set(); };

            quarantine.CopyToQuarantine(@"C:\eicar.com", "EICAR", QuaType.File, "8.3", "8.20");

            var items = quarantine.GetItems();
            Assert.Equal(@"C:\eicar.com", Assert.Single(items).OriginalPath);
            Assert.True(added.Wait(5000));
            Assert.Equal("EICAR", addedItem.Malware);
            Assert.Equal(QuaType.File, addedItem.Type);
        }

        [Fact]
        public void An_error_of_the_service_reaches_the_caller_as_RemoteException()
        {
            var error = Assert.Throws<RemoteException>(() => new Quarantine(_client).DeleteFromQuarantine("unknown"));
            Assert.Equal("No quarantine item unknown.", error.Message);
        }

        [Fact]
        public void Elevated_calls_are_recorded_and_sent_as_one_batch()
        {
            var recorder = new MessageRecorder(_client);
            var quarantine = new Quarantine(recorder);
            quarantine.RestoreFromQuarantine("item-1");
            quarantine.DeleteFromQuarantine("item-1");

            Assert.True(recorder.RunAsAdmin());

            var calls = (JArray)_recorder.AdminBatch["calls"];
            Assert.Equal(new[] { "RestoreFromQuarantine", "DeleteFromQuarantine" }, new[] { (string)calls[0]["member"], (string)calls[1]["member"] });
            Assert.Equal(@"[""item-1"",true]", calls[0]["args"].ToString(Formatting.None));
        }

        [Fact]
        public void Long_path_prefixes_are_read_away()
        {
            var dumps = JsonConvert.DeserializeObject<AmsiDumps>(@"{""enabled"":true,""directory"":""\\\\?\\C:\\dumps""}");
            var alert = JsonConvert.DeserializeObject<AmsiAlert>(@"{""processPath"":""\\\\?\\UNC\\server\\share\\a.exe""}");

            Assert.Equal(@"C:\dumps", dumps.Directory);
            Assert.Equal(@"\\server\share\a.exe", alert.processPath);
        }

        /// <summary>The product's way to the connection: a class deriving from EppClient.</summary>
        private class Client : EppClient
        {
            public Client() : base("/opt/dalrotia/epp")
            {
                Connect(5000);
            }
        }

        private class ServiceQuarantine : IQuarantine
        {
            private readonly List<QuarantineItem> _items = new List<QuarantineItem>();

            public void CopyToQuarantine(string filePath, string malware, QuaType type, string engineVersion, string vdfVersion)
            {
                var item = new QuarantineItem { OriginalPath = filePath, Malware = malware, Type = type, EngineVersion = engineVersion, VdfVersion = vdfVersion };
                _items.Add(item);
                OnItemAdded?.Invoke(this, item);
            }

            public void MigrateToQuarantine(string originalFilePath, string currentFilePath, string malware) => throw new NotSupportedException();
            public void RestoreFromQuarantine(string item, bool addToExclusionList = true) => throw new NotSupportedException();
            public void RestoreFromQuarantineToPath(string item, string destinationPath, bool addToExclusionList = true) => throw new NotSupportedException();
            public void DeleteFromQuarantine(string item) => throw new InvalidOperationException($"No quarantine item {item}.");
            public List<QuarantineItem> GetItems() => _items;
            public event EventHandler<QuarantineItem> OnItemAdded;
            public event EventHandler<string> OnItemRemoved;
        }

        private class ServiceRecorder : IMessageRecorder
        {
            public JObject AdminBatch;

            public bool SendCallsWithoutUacForTrustedClients(JObject obj) => false;
            public bool SendCallsWithOnlyOneUac(JObject obj) => false;
            public bool RunAsTrusted(JObject obj) => false;
            public bool RunAsAdmin(JObject obj)
            {
                AdminBatch = obj;
                return true;
            }
        }
    }
}
