using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class BootDelayLoadHelperTests
    {
        private static BootStoreItem Delayed(string target, BootStoreItemKind kind = BootStoreItemKind.StartupAutorunAllUsersOs, string userName = null) =>
            new BootStoreItem
            {
                Kind = kind, UserName = userName, OptimizedState = BootStoreItemState.DelayLoad,
                TargetFile = target, TargetArgs = "-tray", SystemRestore = @"HKEY_LOCAL_MACHINE\SOFTWARE\Backup\Run"
            };

        private static BootDelayLoadHelper Helper(Dictionary<long, BootStoreItem> items, IFileSystemBackend fileSystem, string userName = null)
        {
            var store = new Mock<IBootStoreServiceHost>();
            store.Setup(s => s.BeginUpdate(It.IsAny<BootStoreBeginEndUpdateArgs>())).Returns(new DefaultResponse { Response = EResponse.Success });
            store.Setup(s => s.GetItems(It.IsAny<BootStoreGetItemsArgs>()))
                .Returns(new BootStoreGetItemsResponse { Response = EResponse.Success, ItemIds = new List<long>(items.Keys) });
            store.Setup(s => s.GetItem(It.IsAny<BootStoreGetDeleteArgs>()))
                .Returns((BootStoreGetDeleteArgs a) => new BootStoreItemResponse { Response = EResponse.Success, Item = items[a.ItemId] });
            var userMode = new Mock<IUserModeHelperBackend>();
            userMode.Setup(u => u.GetUserName()).Returns(userName);
            return new BootDelayLoadHelper(store.Object, userMode.Object, fileSystem);
        }

        [Fact]
        public void ADelayedItemWhoseTargetIsGoneComesBackWithoutAFileNameSoItIsSkipped()
        {
            var items = new Dictionary<long, BootStoreItem> { [1] = Delayed(@"C:\Tools\here.exe"), [2] = Delayed(@"C:\Tools\gone.exe") };
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.FileExistsEnv(@"C:\Tools\here.exe", true)).Returns(true);
            var helper = Helper(items, fileSystem.Object);

            Assert.Equal(new List<(string, string)> { (@"C:\Tools\here.exe", "-tray"), ("", "-tray") }, helper.GetDelayedItems(1));
        }

        [Fact]
        public void ADelayedItemOfTheAllUsersStartupFolderIsStartedThoughItHasNoUserName()
        {
            var items = new Dictionary<long, BootStoreItem> { [1] = Delayed(@"C:\Tools\here.exe", BootStoreItemKind.StartupAutorunAllUsersFs) };
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.FileExistsEnv(@"C:\Tools\here.exe", true)).Returns(true);

            Assert.Equal(new List<(string, string)> { (@"C:\Tools\here.exe", "-tray") }, Helper(items, fileSystem.Object, "alice").GetDelayedItems(1));
        }

        [Fact]
        public void ADelayedRunKeyItemOfTheCurrentUserIsStartedOnlyForThatUser()
        {
            var items = new Dictionary<long, BootStoreItem>
            {
                [1] = Delayed(@"C:\Tools\mine.exe", BootStoreItemKind.StartupAutorunCurrentUserOs, "Alice"),
                [2] = Delayed(@"C:\Tools\bobs.exe", BootStoreItemKind.StartupAutorunCurrentUserOs, "bob")
            };
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.FileExistsEnv(It.IsAny<string>(), true)).Returns(true);

            Assert.Equal(new List<(string, string)> { (@"C:\Tools\mine.exe", "-tray") }, Helper(items, fileSystem.Object, "alice").GetDelayedItems(1));
        }
    }
}
