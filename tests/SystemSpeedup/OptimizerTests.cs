using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer;
using Moq;
using Spotlight.Tests.Antivirus;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class OptimizerTests
    {
        /// <summary>
        /// A worker program that is missing: creating its process throws, and the task runner runs
        /// the scan at once and lets that exception end it.
        /// </summary>
        internal static (ITaskRunner TaskRunner, IWorkerProcessFactory Workers) WorkerThatCannotStart()
        {
            var taskRunner = new Mock<ITaskRunner>();
            taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Action>())).Callback<Action>(action =>
            {
                try { action(); } catch (FileNotFoundException) { }
            });
            var workers = new Mock<IWorkerProcessFactory>();
            workers.Setup(w => w.Create(It.IsAny<string>())).Throws(new FileNotFoundException("worker is missing"));
            return (taskRunner.Object, workers.Object);
        }

        [Fact]
        public void AScanWhoseWorkerCannotStartLeavesTheScannerFreeForTheNextScan()
        {
            var (taskRunner, workers) = WorkerThatCannotStart();
            var scanner = new OptimizerScannerService(CleanerName.Junk, workers, taskRunner);

            Assert.Equal(EResponse.Started, scanner.StartScan(new ScannerStartScanArgs { SessionId = 1 }).Response);
            Assert.False(scanner.IsScanBusy);
            Assert.Equal(EResponse.Started, scanner.StartScan(new ScannerStartScanArgs { SessionId = 1 }).Response);
        }

        [Fact]
        public void ACleanupThatFailsToStartOrToTakeASnapshotEndsAndAcceptsTheNextStart()
        {
            var results = new Mock<IResultItemsServiceHost>();
            var restore = new Mock<IRestoreService>();
            var cleaner = new HostMasterCleanerService(Mock.Of<IHostCommunicationService>(), Mock.Of<IOptimizerCleanerService>(), restore.Object,
                results.Object, Mock.Of<IBootApplyServiceHost>(), Mock.Of<ILicenseFeatureProvider>());

            // The category query cannot be issued.
            Assert.Equal(EResponse.Error, cleaner.Start(new MasterServiceStartArgs { SessionId = 1 }).Response);
            Assert.Equal(EResponse.Finished, cleaner.GetStatus().Response);

            // Categories with checked items arrive, but no restore snapshot can be made.
            results.Setup(r => r.QueryCategories(It.IsAny<QueryCategoriesArgs>())).Returns(new DefaultResponse { Response = EResponse.Ok })
                .Raises(r => r.QueryCategoriesFinished += null, null, new QueryCategoriesResponseArgs
                {
                    Categories = new List<ResultCategory> { new ResultCategory { Backend = ResultItemBackend.Junk, ItemsChecked = 2 } }
                });
            Assert.Equal(EResponse.Ok, cleaner.Start(new MasterServiceStartArgs { SessionId = 1 }).Response);
            restore.Verify(r => r.NewSnapshot(It.IsAny<RestoreNewSnapshotArgs>()), Times.Once);
            Assert.Equal(EResponse.Finished, cleaner.GetStatus().Response);
            Assert.Equal(EResponse.Ok, cleaner.Start(new MasterServiceStartArgs { SessionId = 1 }).Response);
        }

        [Fact]
        public void ACleanupWithStartupAppsIgnoresAnotherCategorysItemsAndResetsItsCheckedApps()
        {
            var results = new Mock<IResultItemsServiceHost>();
            var repair = new Mock<IOptimizerCleanerService>();
            var restore = new Mock<IRestoreService>();
            var boot = new Mock<IBootApplyServiceHost>();
            var cleaner = new HostMasterCleanerService(Mock.Of<IHostCommunicationService>(), repair.Object, restore.Object,
                results.Object, boot.Object, Mock.Of<ILicenseFeatureProvider>());
            results.Setup(r => r.QueryCategories(It.IsAny<QueryCategoriesArgs>())).Returns(new DefaultResponse { Response = EResponse.Ok })
                .Raises(r => r.QueryCategoriesFinished += null, null, new QueryCategoriesResponseArgs
                {
                    Categories = new List<ResultCategory> { new ResultCategory { Backend = ResultItemBackend.ServiceBoot, ItemsChecked = 1 } }
                });
            restore.Setup(r => r.NewSnapshot(It.IsAny<RestoreNewSnapshotArgs>())).Returns(new RestoreSnapshotResponse { Response = EResponse.Ok });
            repair.Setup(r => r.StartRepair(It.IsAny<RepairStartRepairArgs>())).Returns(new DefaultResponse { Response = EResponse.Ok })
                .Raises(r => r.NewState += null, null, new CleanerStatusEventArgs { Status = EResponse.Finished });
            // A details page's query answers while the cleanup waits for its startup apps.
            results.Setup(r => r.QueryItems(It.Is<CategoryArgs>(a => a.CategoryId == "APPS"))).Returns(new DefaultResponse { Response = EResponse.Ok })
                .Callback(() =>
                {
                    results.Raise(r => r.QueryItemsFinished += null, null, new QueryCategoryItemsResponseArgs
                    {
                        CategoryId = "SYSTEM_TEMP", Items = new List<ResultItem> { new FileResultItem { Checked = true } }
                    });
                    results.Raise(r => r.QueryItemsFinished += null, null, new QueryCategoryItemsResponseArgs
                    {
                        CategoryId = "APPS",
                        Items = new List<ResultItem> { new BootResultItem { BootStoreId = 7, Checked = true }, new BootResultItem { BootStoreId = 8 } }
                    });
                });
            boot.Setup(b => b.Optimize(It.IsAny<BootApplyOptimizeArgs>())).Returns(new DefaultResponse { Response = EResponse.Ok })
                .Raises(b => b.Finished += null, true, false);

            Assert.Equal(EResponse.Ok, cleaner.Start(new MasterServiceStartArgs { SessionId = 1 }).Response);

            boot.Verify(b => b.Optimize(It.Is<BootApplyOptimizeArgs>(a => a.Items.Select(i => i.Id).SequenceEqual(new long[] { 7 }))), Times.Once);
            Assert.Equal(EResponse.Finished, cleaner.GetStatus().Response);
        }

        [Fact]
        public void AScanStartedAsACancelEndsStillRuns()
        {
            var scanner = new Mock<IOptimizerScannerService>();
            scanner.Setup(s => s.CleanerName).Returns(CleanerName.Junk);
            scanner.Setup(s => s.SpeedIndex).Returns(1);
            scanner.Setup(s => s.StartScan(It.IsAny<ScannerStartScanArgs>())).Returns(new DefaultResponse { Response = EResponse.Success });
            var service = new HostMasterScannerService(Mock.Of<IHostCommunicationService>(), new[] { scanner.Object }, Mock.Of<IUserModeHelperBackend>(),
                Mock.Of<IProductFeatureSet>());
            var args = new MasterServiceStartArgs { SessionId = 1 };
            bool Within(Func<bool> condition, int milliseconds)
            {
                var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
                bool met;
                while (!(met = condition()) && DateTime.UtcNow < end) Thread.Sleep(20);
                return met;
            }

            Assert.Equal(EResponse.Success, service.Start(args).Response);

            // Holding the service's lock keeps the cancel from finishing its smooth-progress stop
            // while a new Start is tried.
            var sync = typeof(HostMasterScannerService).GetField("_synchObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            Monitor.Enter(sync);
            try
            {
                Assert.True(Within(() => service.Cancel().Response == EResponse.Success, 5000));
                Within(() => service.Start(args).Response != EResponse.Busy, 1000);
            }
            finally
            {
                Monitor.Exit(sync);
            }

            // Whether or not that Start was taken, a scan can be started and reaches the state where it can be cancelled.
            Within(() => service.Start(args).Response != EResponse.Busy, 5000);
            Assert.True(Within(() => service.Cancel().Response == EResponse.Success, 5000));
        }

        [Fact]
        public void OfTwoItemQueriesMadeInQuickSuccessionOnlyTheNewerSendsItsItems()
        {
            DatabaseService Store(string path) => new DatabaseService(path, new Lazy<ITelemetryServiceHost>(() => throw new InvalidOperationException("no telemetry here")),
                Mock.Of<IFileSystemBackend>(fs => fs.GetDiskAvailableFreeSpace(It.IsAny<string>()) == long.MaxValue), null, new RetryPolicyFactory());
            using (var folder = new TemporaryFolder())
            using (var junk = Store(Path.Combine(folder.Path, "junk.db")))
            using (var empty = Store(Path.Combine(folder.Path, "empty.db")))
            {
                junk.CreateOrRewriteCollection("CollectionsList", new[] { "SYSTEM_TEMP", "USER_DOWNLOADS" }.Select(category =>
                    new ResultItemsCollectionInfo { Name = category, ItemType = ResultItemType.File }));
                junk.CreateOrRewriteCollection("SYSTEM_TEMP", new[] { new FileResultItem { CategoryId = "SYSTEM_TEMP", Backend = ResultItemBackend.Junk, ItemsCount = 1 } });
                junk.CreateOrRewriteCollection("USER_DOWNLOADS", new[] { new FileResultItem { CategoryId = "USER_DOWNLOADS", Backend = ResultItemBackend.Junk, ItemsCount = 1 } });
                var junkOpens = new ManualResetEventSlim(true);
                var databases = new Mock<IDatabaseProvider>();
                databases.Setup(p => p.GetDatabase(It.IsAny<DatabaseType>(), It.IsAny<bool>())).Returns(empty);
                databases.Setup(p => p.GetDatabase(DatabaseType.Junk, It.IsAny<bool>())).Returns(() =>
                {
                    junkOpens.Wait(5000);
                    return junk;
                });
                var service = new HostResultItemsService(Mock.Of<IHostCommunicationService>(), databases.Object);
                var categoriesSent = new ManualResetEventSlim();
                var itemsSent = new ConcurrentQueue<string>();
                service.QueryCategoriesFinished += (sender, args) => categoriesSent.Set();
                service.QueryItemsFinished += (sender, args) => itemsSent.Enqueue(args.CategoryId);
                service.QueryCategories(new QueryCategoriesArgs());
                Assert.True(categoriesSent.Wait(30000));

                // With the service's lock held and the junk store waiting, the first query's task
                // has started but not got far when the second query is made.
                var sync = typeof(HostResultItemsService).GetField("_synchObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
                junkOpens.Reset();
                Monitor.Enter(sync);
                try
                {
                    service.QueryItems(new CategoryArgs { CategoryId = "SYSTEM_TEMP" });
                    Thread.Sleep(300);
                    service.QueryItems(new CategoryArgs { CategoryId = "USER_DOWNLOADS" });
                    junkOpens.Set();
                }
                finally
                {
                    Monitor.Exit(sync);
                }

                Assert.True(SpinWait.SpinUntil(() => itemsSent.Contains("USER_DOWNLOADS"), 30000));
                SpinWait.SpinUntil(() => itemsSent.Count > 1, 1000);
                Assert.Equal(new[] { "USER_DOWNLOADS" }, itemsSent);
                SpinWait.SpinUntil(() => service.GetStatus().Response == EResponse.Ready, 5000);
            }
        }

        [Fact]
        public void ShippedExclusionsOfATypeAreReadPastShorterLinesOfOtherTypes()
        {
            var file = new Mock<IDefinitionFile>();
            file.Setup(f => f.ReadText(It.Is<string>(p => p.EndsWith("exclusions.sdf")))).Returns("+File=C:\\a\r\n+Boot=x\r\n+Registry=HKLM\\Software\\Vendor\r\n-Registry=HKLM\\Old\r\n");
            var userMode = new Mock<IUserModeHelperBackend>();
            userMode.Setup(u => u.ExpandEnvironmentVariables(It.IsAny<string>())).Returns<string>(s => s);
            var exclusions = new StaticExclusionListBackend(file.Object, userMode.Object);

            Assert.Equal(new[] { "HKLM\\Software\\Vendor" }, exclusions.Load(ExclusionType.Registry, 1).Exclusions);
            Assert.Equal(new[] { "x" }, exclusions.Load(ExclusionType.Boot, 1).Exclusions);
        }
    }
}
