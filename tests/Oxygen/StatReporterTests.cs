using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.StatReporter;
using Xunit;

namespace Spotlight.Tests.Oxygen
{
    public class StatReporterTests : IDisposable
    {
        private readonly FakeServer _server = new FakeServer();
        private readonly IOxygenConfiguration _config = FakeServer.Configuration();
        private readonly StatsReporterStorage _storage;
        private readonly StatReporter _reporter;

        public StatReporterTests()
        {
            _config.ProductName = "Spotlight";
            _config.Version = "1.2.3";
            _config.EndpointId = "machine-1";
            _config.SKU = "sku";
            _config.PSN = "psn";
            _storage = new StatsReporterStorage(_config);
            _reporter = new StatReporter(_config, new DeviceInfo(), _server.Client(_config), new ParamBuilder(), _storage);
        }

        public void Dispose() => _storage.Dispose();

        private static PingParams Ping() => new PingParams
        {
            ModuleId = "scan",
            ErrorId = 0,
            Hits = 1,
            Params = new List<(string, string)> { ("result", "a&b=c") }
        };

        private static HttpResponseMessage Status(HttpStatusCode code) => new HttpResponseMessage(code);

        [Fact]
        public async Task PingPostsFormDataBuiltFromConfigurationAndDevice()
        {
            _server.Default = () => Status(HttpStatusCode.OK);

            Assert.True(await _reporter.PingAsync(Ping(), true));

            var body = Assert.Single(_server.Bodies);
            Assert.StartsWith("module=scan&error=0&platform=windows&OS=", body);
            Assert.Contains("&product=Spotlight&version=1.2.3&language=", body);
            Assert.Contains("&MID=machine-1&SKU=sku&PSN=psn&ctt=", body);
            Assert.Contains("&result=a%26b%3Dc&cst=", body);
            Assert.Empty(_storage.StatsPingRecord.GetRecords(_config.Logger));
        }

        [Fact]
        public async Task FailedPingIsCachedAndSentAgainOnFlush()
        {
            _server.Default = () => Status(HttpStatusCode.InternalServerError);
            Assert.False(await _reporter.PingAsync(Ping(), true));
            var cached = Assert.Single(_storage.StatsPingRecord.GetRecords(_config.Logger));

            _server.Default = () => Status(HttpStatusCode.OK);
            Assert.True(await _reporter.FlushRetryCache());

            Assert.Empty(_storage.StatsPingRecord.GetRecords(_config.Logger));
            Assert.StartsWith(cached.PingData + "&cst=", _server.Bodies.Last());
        }

        [Fact]
        public async Task CachedPingIsDroppedOnceRetriesRunOut()
        {
            _config.MaxTelemetryRetryCount = 2;
            _server.Default = () => Status(HttpStatusCode.ServiceUnavailable);
            await _reporter.PingAsync(Ping(), true);

            await _reporter.FlushRetryCache();
            await _reporter.FlushRetryCache();
            Assert.Equal(2, _storage.StatsPingRecord.GetRecords(_config.Logger).Single().RetryCount);

            await _reporter.FlushRetryCache();
            Assert.Empty(_storage.StatsPingRecord.GetRecords(_config.Logger));
        }

        [Fact]
        public async Task FailedPingIsNotCachedWithoutSaveOnFailure()
        {
            _server.Default = () => Status(HttpStatusCode.InternalServerError);

            Assert.False(await _reporter.PingAsync(Ping(), false));
            Assert.Empty(_storage.StatsPingRecord.GetRecords(_config.Logger));
        }

        [Fact]
        public async Task IncompleteConfigurationThrowsBeforeSending()
        {
            _config.SKU = null;

            await Assert.ThrowsAsync<ArgumentException>(() => _reporter.PingAsync(Ping(), true));
            Assert.Empty(_server.Bodies);
        }

        [Fact]
        public void StoredRecordIsReadUpdatedAndDeleted()
        {
            var records = _storage.StatsPingRecord;
            Assert.False(records.DeleteRecord(_config.Logger, "missing"));

            records.SaveRecord(_config.Logger, new StatsPingRecordData { PingID = "p1", PingData = "module=x" });
            records.SaveRecord(_config.Logger, new StatsPingRecordData { PingID = "p1", PingData = "module=x", RetryCount = 2 });

            Assert.Equal(2, records.GetRecord(_config.Logger, "p1").RetryCount);
            Assert.Single(records.GetRecords(_config.Logger));
            Assert.True(records.DeleteRecord(_config.Logger, "p1"));
            Assert.Null(records.GetRecord(_config.Logger, "p1"));
        }
    }

    public class ParamBuilderTests
    {
        private static SendPingParams Complete() => new SendPingParams
        {
            ModuleId = "m", Platform = "windows", OSVersion = "10.0.0.0", Product = "p", Version = "1", Language = "09.01",
            MachineId = "id", SKU = "s", PSN = "n", ClientTriggerTime = 42, Hits = 3,
            Params = new List<(string, string)> { ("q", "x") }
        };

        [Fact]
        public void HitsAboveOneAreSent()
        {
            var data = new ParamBuilder().BuildDataString(Complete());

            Assert.Equal("module=m&error=0&platform=windows&OS=10.0.0.0&product=p&version=1&language=09.01&MID=id&SKU=s&PSN=n&ctt=42&hits=3&q=x", data);
        }

        [Fact]
        public void MissingTriggerTimeOrParamsIsRejected()
        {
            var noTime = Complete();
            noTime.ClientTriggerTime = 0;
            var noParams = Complete();
            noParams.Params = new List<(string, string)>();

            Assert.Throws<ArgumentException>(() => new ParamBuilder().BuildDataString(noTime));
            Assert.Throws<ArgumentException>(() => new ParamBuilder().BuildDataString(noParams));
        }
    }
}
