using System.Collections.Generic;
using System.Threading;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class BootOptimizerTests
    {
        private static BootScanRulesBackend Rules(string content)
        {
            var file = new Mock<IDefinitionFile>();
            file.Setup(f => f.ReadText(It.Is<string>(p => p.EndsWith("BootOptimizer.sdf")))).Returns(content);
            return new BootScanRulesBackend(file.Object);
        }

        private static BootStoreItem Item(BootStoreItemKind kind, string title, string target, string systemEntry = "") =>
            new BootStoreItem
            {
                Kind = kind, Title = title, TargetFile = target, SystemEntry = systemEntry,
                OriginalState = BootStoreItemState.Enabled, OptimizedState = BootStoreItemState.Delayed
            };

        [Fact]
        public void BootRulesSetTheRecommendedStateByTitleTargetOrServiceAndDropBlacklistedItems()
        {
            var rules = Rules(string.Join("\r\n",
                "Y;Startup;Chat;N;Disabled;",
                "Y;Target;C:\\Vendor;Y;Current;",
                "Y;Service;badsvc;;Blacklist;",
                "N;Startup;Tool;;Removed;",
                "Y;Startup;Tool;;Delayed;",
                "Y;Startup;too short"));
            Assert.True(rules.Load(1));

            var chat = Item(BootStoreItemKind.AutorunAll, "chat", "C:\\Chat\\chat.exe");
            Assert.True(rules.Apply(chat));
            Assert.Equal(BootStoreItemState.Disabled, chat.OptimizedState);
            Assert.False(chat.IsSystem);

            var vendor = Item(BootStoreItemKind.StartupCurrent, "Updater", "C:\\VendorTools\\upd.exe");
            Assert.True(rules.Apply(vendor));
            Assert.Equal(BootStoreItemState.Enabled, vendor.OptimizedState);
            Assert.True(vendor.IsSystem);

            Assert.False(rules.Apply(Item(BootStoreItemKind.Service, "Bad service", "C:\\bad.exe", "BADSVC")));
            // A service rule leaves other kinds alone, and disabled or delaying rules are not loaded.
            Assert.True(rules.Apply(Item(BootStoreItemKind.AutorunAll, "badsvc", "C:\\x.exe", "badsvc")));
            var tool = Item(BootStoreItemKind.AutorunAll, "Tool", "C:\\Tool\\tool.exe");
            tool.OptimizedState = BootStoreItemState.Enabled;
            Assert.True(rules.Apply(tool));
            Assert.Equal(BootStoreItemState.Enabled, tool.OptimizedState);
        }

        [Fact]
        public void WithoutRulesEveryItemPassesUnchanged()
        {
            var rules = Rules("  ");
            Assert.False(rules.Load(1));
            var item = Item(BootStoreItemKind.Service, "svc", "C:\\svc.exe", "svc");
            Assert.True(rules.Apply(item));
            Assert.Equal(BootStoreItemState.Delayed, item.OptimizedState);
        }

        [Fact]
        public void AScanWithForcedProtectionThatKeepsFindingChangesRescansOnlyOnce()
        {
            var store = new Mock<IBootStoreServiceHost>();
            store.Setup(s => s.BeginUpdate(It.IsAny<BootStoreBeginEndUpdateArgs>())).Returns(new DefaultResponse { Response = EResponse.Success });
            store.Setup(s => s.GetItems(It.IsAny<BootStoreGetItemsArgs>())).Returns(new BootStoreGetItemsResponse { Response = EResponse.Success, ItemIds = new List<long>() });
            var protect = new Mock<IBootProtectServiceHost>();
            var runs = 0;
            // Protection reports a change on every pass; a third pass stands in for the endless recursion.
            protect.Setup(p => p.Run(It.IsAny<BootProtectRunArgs>())).Returns(() =>
                ++runs < 3 ? new BootProtectResponse { ChangedItemsCount = 1 } : throw new System.InvalidOperationException("rescanned again"));
            var scanBackend = new Mock<IBootScanBackend>();
            scanBackend.Setup(b => b.GetStartupItems(It.IsAny<int>(), It.IsAny<StartupItemKind>())).Returns(new List<IStartupItemBase>());
            var service = new HostBootScanService(Mock.Of<IHostCommunicationService>(), new BootOptimizerExclusions(Mock.Of<IExclusionListService>()),
                store.Object, Mock.Of<IBootScanRulesBackend>(), Mock.Of<IRegistry>(), Mock.Of<IBootApplyServiceHost>(), protect.Object,
                Mock.Of<IScheduledStartupBackend>(), scanBackend.Object, new Mock<IDatabaseProvider> { DefaultValue = DefaultValue.Mock }.Object);
            var finished = new ManualResetEventSlim();
            service.Finished += cancelled => finished.Set();

            Assert.Equal(EResponse.Success, service.Analyze(new BootScanAnalyzeArgs { SessionId = 1, ForceProtection = true }).Response);
            Assert.True(finished.Wait(10000));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void AStartupResolveThatFailsOnALaterItemLeavesTheEarlierItemsUnresolved()
        {
            var store = new Mock<IBootStoreServiceHost>();
            store.Setup(s => s.GetItem(It.Is<BootStoreGetDeleteArgs>(a => a.ItemId == 1)))
                .Returns(new BootStoreItemResponse { Response = EResponse.Success, Item = new BootStoreItem { Id = 1, OptimizedState = BootStoreItemState.Delayed } });
            store.Setup(s => s.GetItem(It.Is<BootStoreGetDeleteArgs>(a => a.ItemId == 2))).Returns(new BootStoreItemResponse { Response = EResponse.Failure });
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1)).Returns(1);
            var apply = new Mock<IBootApplyServiceHost>();
            using (var resolver = new StartupResolver(apply.Object, store.Object, registry.Object))
            {
                resolver.Initialize(1, 2);
                // The second item is missing from the store, or its id is not a number.
                foreach (var failing in new[] { "2", "StartupEntry-2" })
                {
                    var first = new StartupEntriesIssueDetail { Id = "1", State = State.Detected };
                    Assert.Equal(0UL, resolver.Resolve(new List<StartupEntriesIssueDetail> { first, new StartupEntriesIssueDetail { Id = failing, State = State.Detected } }));
                    Assert.Equal(State.Detected, first.State);
                }
            }
            apply.Verify(a => a.Optimize(It.IsAny<BootApplyOptimizeArgs>()), Times.Never);
        }
    }
}
