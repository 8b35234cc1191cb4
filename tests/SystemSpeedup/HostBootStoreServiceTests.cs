using System;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Moq;
using Spotlight.Tests.Antivirus;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    // The boot store on a LiteDB file of its own.
    public class HostBootStoreServiceTests : IDisposable
    {
        private readonly TemporaryFolder _folder = new TemporaryFolder();
        private readonly DatabaseService _database;
        private readonly HostBootStoreService _store;

        public HostBootStoreServiceTests()
        {
            _database = new DatabaseService(Path.Combine(_folder.Path, "startup.db"),
                new Lazy<ITelemetryServiceHost>(() => throw new InvalidOperationException("no telemetry here")),
                Mock.Of<IFileSystemBackend>(fs => fs.GetDiskAvailableFreeSpace(It.IsAny<string>()) == long.MaxValue), null, new RetryPolicyFactory());
            var provider = new Mock<IDatabaseProvider>();
            provider.Setup(p => p.GetDatabase(DatabaseType.Startup, It.IsAny<bool>())).Returns(_database);
            _store = new HostBootStoreService(Mock.Of<IHostCommunicationService>(), provider.Object);
        }

        public void Dispose()
        {
            _database.Dispose();
            _folder.Dispose();
        }

        private void Begin(BootStoreLocation location, bool commitOnEndUpdate) =>
            _store.BeginUpdate(new BootStoreBeginEndUpdateArgs { Location = location, CommitOnEndUpdate = commitOnEndUpdate });

        private void End(BootStoreLocation location) => _store.EndUpdate(new BootStoreBeginEndUpdateArgs { Location = location });

        private void Add(BootStoreLocation location, string title) =>
            _store.AddItem(new BootStoreAddUpdateArgs { Location = location, Item = new BootStoreItem { Title = title } });

        private string[] Titles(BootStoreLocation location) =>
            _database.GetCollection<BootStoreItem>("BootStore" + location).Select(item => item.Title).ToArray();

        [Fact]
        public void EachBatchDefersOnlyItsOwnLocationAndCommitsOnlyItsOwnItems()
        {
            // A deferring batch keeps its items while a batch on another location opens and ends without deferring.
            Begin(BootStoreLocation.MsConfig, true);
            Begin(BootStoreLocation.TaskScheduler, false);
            Add(BootStoreLocation.MsConfig, "deferred");
            Add(BootStoreLocation.TaskScheduler, "direct");
            Assert.Empty(Titles(BootStoreLocation.MsConfig));
            Assert.Equal(new[] { "direct" }, Titles(BootStoreLocation.TaskScheduler));
            End(BootStoreLocation.TaskScheduler);
            End(BootStoreLocation.MsConfig);
            Assert.Equal(new[] { "deferred" }, Titles(BootStoreLocation.MsConfig));

            // Ending one deferring batch leaves the items of the other, still open, pending.
            Begin(BootStoreLocation.MsConfig, true);
            Begin(BootStoreLocation.TaskScheduler, true);
            Add(BootStoreLocation.TaskScheduler, "later");
            End(BootStoreLocation.MsConfig);
            Assert.Equal(new[] { "direct" }, Titles(BootStoreLocation.TaskScheduler));
            End(BootStoreLocation.TaskScheduler);
            Assert.Equal(new[] { "direct", "later" }, Titles(BootStoreLocation.TaskScheduler));
        }

        [Theory]
        [InlineData(BootStoreLocation.Original)]
        [InlineData(BootStoreLocation.Optimized)]
        [InlineData(BootStoreLocation.Passive)]
        [InlineData(BootStoreLocation.Current)]
        [InlineData(BootStoreLocation.Registry)]
        public void TheLocationsThatTheBootJobsBatchAreLockedOnceAndCommitted(BootStoreLocation location)
        {
            var args = new BootStoreBeginEndUpdateArgs { Location = location, CommitOnEndUpdate = true };
            Assert.Equal(EResponse.Success, _store.BeginUpdate(args).Response);
            Assert.Equal(EResponse.Failure, _store.BeginUpdate(args).Response);
            Add(location, "found");
            Assert.Empty(Titles(location));
            Assert.Equal(EResponse.Success, _store.EndUpdate(args).Response);
            Assert.Equal(new[] { "found" }, Titles(location));
        }
    }
}
