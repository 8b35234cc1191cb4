using System;
using Dalrotia.EndpointProtection;
using MessageRpc.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.EndpointProtection
{
    /// <summary>
    /// The SDK objects of Dalrotia.EndpointProtection talking to a service end on this machine over the MessageRpc pipe.
    /// </summary>
    [Collection(Spotlight.Tests.Antivirus.EngineCollection.Name)]
    public class EndpointProtectionSdkTests : IDisposable
    {
        private readonly Server _service = new Server(EppClient.PipeName);
        private readonly ServiceRecorder _recorder = new ServiceRecorder();
        private readonly Client _client;

        public EndpointProtectionSdkTests()
        {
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
