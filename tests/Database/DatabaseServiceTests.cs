using System;
using System.IO;
using System.Linq;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Database.PersistentData;
using Moq;
using Xunit;

namespace Spotlight.Tests.Database
{
    public class ScanRecord
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public bool Fixed { get; set; }
    }

    public enum RecordState { Ok, Blocked }

    // The service's LiteDB databases in a folder of their own: records stored and queried, the
    // key-value data on top of them, and the DPAPI-encrypted database (Mono keeps its own keys).
    public class DatabaseServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SpotlightDbTests", Guid.NewGuid().ToString("N"));
        private readonly Lazy<ITelemetryServiceHost> _telemetry = new Lazy<ITelemetryServiceHost>(() => throw new InvalidOperationException("no telemetry here"));
        private readonly IFileSystemBackend _fileSystem = Mock.Of<IFileSystemBackend>(fs => fs.GetDiskAvailableFreeSpace(It.IsAny<string>()) == long.MaxValue);

        public DatabaseServiceTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        // The disk reports plenty of free space, so the disk-space provider (that would free some)
        // is never asked.
        private DatabaseService Open(string fileName) =>
            new DatabaseService(Path.Combine(_folder, fileName), _telemetry, _fileSystem, null, new RetryPolicyFactory());

        private SecureDatabaseService OpenSecure(string fileName) =>
            new SecureDatabaseService(Path.Combine(_folder, fileName), _telemetry, _fileSystem, null, new RetryPolicyFactory(),
                new DelayAwaiterFactory(new TaskRunner(), new ThreadWrapper()));

        [Fact]
        public void Records_AreStoredQueriedReplacedAndDeleted_AndKeptInTheFile()
        {
            using (var database = Open("brain.db"))
            {
                Assert.Empty(database.GetCollection<ScanRecord>("Scans"));
                Assert.True(database.UpdateOrInsertList("Scans", new[]
                {
                    new ScanRecord { Id = 1, Path = @"C:\a.tmp" },
                    new ScanRecord { Id = 2, Path = @"C:\b.tmp" },
                    new ScanRecord { Id = 3, Path = @"C:\c.log", Fixed = true }
                }));
                Assert.True(database.UpdateOrInsert("Scans", new ScanRecord { Id = 2, Path = @"C:\b.tmp", Fixed = true }));

                Assert.Equal(new[] { 2, 3 }, database.Find<ScanRecord>("Scans", r => r.Fixed).Select(r => r.Id).OrderBy(i => i));
                Assert.True(database.Delete<ScanRecord>("Scans", r => r.Path.EndsWith(".log")));
                Assert.False(database.Delete<ScanRecord>("Scans", 9));
                Assert.Contains("Scans", database.GetCollectionNames());
            }

            using (var database = Open("brain.db"))
            {
                Assert.Equal(new[] { 1, 2 }, database.GetCollection<ScanRecord>("Scans").Select(r => r.Id).OrderBy(i => i));
                Assert.True(database.CreateOrRewriteCollection("Scans", new[] { new ScanRecord { Id = 7 } }));
                Assert.Equal(7, database.GetCollection<ScanRecord>("Scans").Single().Id);
                Assert.True(database.DeleteCollection("Scans"));
                Assert.Empty(database.Find<ScanRecord>("Scans", r => true));
            }
        }

        [Fact]
        public void PersistentData_ReadsBackConverted_GivesDefaultWhenMissing_DeletesOnce()
        {
            using (var database = Open("data.db"))
            {
                var data = new PersistentData(database);
                data.Write("TradeCompliance", "Status", RecordState.Blocked);
                data.Write("TradeCompliance", "Verifiers", "geo;ip");

                Assert.Equal(RecordState.Blocked, data.Read("TradeCompliance", "Status", RecordState.Ok));
                Assert.Equal("geo;ip", data.Read("TradeCompliance", "Verifiers", string.Empty));
                Assert.Equal(RecordState.Ok, data.Read("Other", "Status", RecordState.Ok));

                data.Write("TradeCompliance", "Verifiers", "geo");
                Assert.Equal("geo", data.Read("TradeCompliance", "Verifiers", string.Empty));
                Assert.True(data.Delete("TradeCompliance", "Status"));
                Assert.False(data.Delete("TradeCompliance", "Status"));
            }
        }

        [Fact]
        public void SecureDatabase_IsWrittenEncrypted_ReadsBack_AndIsRefusedByThePlainService()
        {
            var file = Path.Combine(_folder, "brain.dbs");
            using (var database = OpenSecure("brain.dbs"))
            {
                Assert.True(database.UpdateOrInsert("Scans", new ScanRecord { Id = 5, Path = "secret-path-marker" }));
                database.Flush();
            }

            Assert.DoesNotContain("secret-path-marker", Encoding.ASCII.GetString(File.ReadAllBytes(file)));
            using (var database = OpenSecure("brain.dbs"))
            {
                Assert.Equal("secret-path-marker", database.GetCollection<ScanRecord>("Scans").Single().Path);
            }

            var length = new FileInfo(file).Length;
            using (var plain = Open("brain.dbs"))
            {
                Assert.Empty(plain.GetCollection<ScanRecord>("Scans"));
                Assert.False(plain.UpdateOrInsert("Scans", new ScanRecord { Id = 6 }));
            }
            Assert.Equal(length, new FileInfo(file).Length);
        }
    }
}
