using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Moq;
using Xunit;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;

namespace Spotlight.Tests.SystemSpeedup
{
    public sealed class JunkTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "SpeedupJunk" + Guid.NewGuid().ToString("N"));

        public JunkTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "sub", "deep"));
            File.WriteAllText(Path.Combine(_root, "a.log"), "aaaa");
            File.WriteAllText(Path.Combine(_root, "b.txt"), "bb");
            File.WriteAllText(Path.Combine(_root, "sub", "c.log"), "cccccc");
            File.WriteAllText(Path.Combine(_root, "sub", "deep", "d.log"), "d");
        }

        public void Dispose() => Directory.Delete(_root, true);

        private List<JunkSmartScannerItemEventArgs> Scan(IReadOnlyCollection<string> exclude, params JunkSearchRule[] rules)
        {
            var definitions = new Mock<IJunkDefinitions>();
            definitions.Setup(d => d.GetRules(It.IsAny<int>(), It.IsAny<string>())).Returns(rules);
            var scanner = new JunkSmartScanner(definitions.Object);
            var found = new List<JunkSmartScannerItemEventArgs>();
            scanner.ItemFound += (sender, item) => found.Add((JunkSmartScannerItemEventArgs)item);
            Assert.True(scanner.CalculateJunk(1, string.Empty, exclude, CancellationToken.None));
            return found;
        }

        [Fact]
        public void CleanupFindsMatchingFilesBelowTheRuleFolderUnlessTheRuleIsFlat()
        {
            var deep = Scan(new string[0], new JunkSearchRule("CAT_LOGS", _root, "*.log"));
            Assert.Equal(new[] { "a.log", "c.log", "d.log" }, deep.Select(i => Path.GetFileName(i.Location)).OrderBy(n => n));
            Assert.All(deep, i => Assert.Equal("CAT_LOGS", i.Category));
            Assert.Equal(6UL, deep.Single(i => i.Location.EndsWith("c.log")).Size);

            var flat = Scan(new string[0], new JunkSearchRule("CAT_LOGS", _root, "*.log", false));
            Assert.Equal("a.log", Path.GetFileName(flat.Single().Location));
        }

        [Fact]
        public void CleanupLeavesExcludedPathsAndFileNames()
        {
            var rule = new JunkSearchRule("CAT_LOGS", _root, "*.log", true, new List<string> { "D.LOG" });
            var found = Scan(new[] { Path.Combine(_root, "a.log") }, rule);
            Assert.Equal("c.log", Path.GetFileName(found.Single().Location));
        }

        [Fact]
        public void FreeModeRemovesAboutATenthOfTheJunkAndTheNoneModesNothing()
        {
            var limiter = new JunkLimiter();
            limiter.Init(ResolverMode.Free, 1000);
            // The item that crosses the cap of 100 bytes still passes; the next one does not.
            Assert.Equal(new[] { false, false, true }, new[] { 60L, 60L, 60L }.Select(limiter.ExceedsLimit));
            Assert.False(limiter.CanResolve(ResolveStatus.SkippedPartialFixLimitReached));
            Assert.True(limiter.ShowScanned(ResolveStatus.SkippedPartialFixLimitReached));

            limiter.Update(ResolverMode.Pro);
            Assert.False(limiter.ExceedsLimit(long.MaxValue));
            Assert.True(limiter.CanResolve(ResolveStatus.SkippedPartialFixLimitReached));
            Assert.False(limiter.CanResolve(ResolveStatus.Succeeded));

            limiter.Init(ResolverMode.ProNone, 1000);
            Assert.True(limiter.ExceedsLimit(1));
            Assert.False(limiter.ShowScanned(ResolveStatus.SkippedPartialFixLimitReached));
        }

        [Fact]
        public void ResolverDeletesJunkButSkipsExclusionsAndTrustsOnlyAFileThatIsGone()
        {
            var file = Path.Combine(_root, "a.log");
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.DeleteFile(It.IsAny<string>(), It.IsAny<FileOptions>())).Returns<string, FileOptions>((path, options) =>
            {
                File.Delete(path);
                return true;
            });
            fileSystem.Setup(f => f.FileExists(It.IsAny<string>())).Returns<string>(File.Exists);
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1)).Returns(1);

            var resolver = new JunkResolver(fileSystem.Object, registry.Object);
            resolver.Initialize(new[] { Path.Combine(_root, "SUB", "C.LOG") });

            var deleted = new JunkIssueStorageItemEntry { Location = file };
            Assert.True(resolver.Resolve(deleted));
            Assert.Equal(ResolveStatus.Succeeded, deleted.ResolveStatus);
            Assert.False(File.Exists(file));

            var excluded = new JunkIssueStorageItemEntry { Location = Path.Combine(_root, "sub", "c.log") };
            Assert.True(resolver.Resolve(excluded));
            Assert.Equal(ResolveStatus.Succeeded, excluded.ResolveStatus);
            fileSystem.Verify(f => f.DeleteFile(excluded.Location, It.IsAny<FileOptions>()), Times.Never);

            // The backend says it deleted the file, yet the file is still there.
            fileSystem.Setup(f => f.DeleteFile(It.IsAny<string>(), It.IsAny<FileOptions>())).Returns(true);
            var kept = new JunkIssueStorageItemEntry { Location = Path.Combine(_root, "b.txt") };
            Assert.True(resolver.Resolve(kept));
            Assert.Equal(ResolveStatus.FailedToResolve, kept.ResolveStatus);
        }

        [Fact]
        public void ResolverTouchesNothingWhenResolvingIsSwitchedOff()
        {
            var fileSystem = new Mock<IFileSystemBackend>();
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1)).Returns(0);
            var resolver = new JunkResolver(fileSystem.Object, registry.Object);
            resolver.Initialize(null);

            var item = new JunkIssueStorageItemEntry { Location = Path.Combine(_root, "a.log") };
            Assert.True(resolver.Resolve(item));
            Assert.Equal(ResolveStatus.SkippedResolveDisabled, item.ResolveStatus);
            fileSystem.Verify(f => f.DeleteFile(It.IsAny<string>(), It.IsAny<FileOptions>()), Times.Never);
            Assert.True(File.Exists(item.Location));
        }

        [Fact]
        public void ACleanupThatCannotOpenItsResolveLogReportsAFailure()
        {
            var definitions = new Mock<IJunkDefinitions>();
            definitions.Setup(d => d.GetRules(It.IsAny<int>(), It.IsAny<string>())).Returns(new[] { new JunkSearchRule("CAT_LOGS", _root, "*.log") });
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1)).Returns(1);
            var mode = new Mock<IJunkSmartScannerResolverMode>();
            mode.Setup(m => m.Mode).Returns(ResolverMode.Pro);
            var resolverLogs = new Mock<IResolverLoggerFactory>();
            resolverLogs.Setup(f => f.CreateLogger(It.IsAny<string>(), It.IsAny<bool>())).Throws(new UnauthorizedAccessException("The log folder is read-only"));
            var cleaner = new JunkSmartScannerResolver(Mock.Of<IImpersonate>(), Mock.Of<IUserModeHelperBackend>(), new JunkSmartScanner(definitions.Object),
                new JunkResolver(Mock.Of<IFileSystemBackend>(), registry.Object), registry.Object, new JunkLimiter(), mode.Object, resolverLogs.Object, null);
            var scanned = new TaskCompletionSource<ScanFinishedEventArgs>();
            var resolved = new TaskCompletionSource<ResolveFinishedEventArgs>();
            cleaner.ScanFinished += (sender, args) => scanned.TrySetResult(args);
            cleaner.ResolveFinished += (sender, args) => resolved.TrySetResult(args);

            cleaner.StartScan(1, CancellationToken.None, ScanContext.Regular);
            Assert.True(scanned.Task.Wait(5000));
            Assert.Equal(11UL, scanned.Task.Result.Findings.Single().Value);

            cleaner.StartResolve(1, new List<IIssueDetail>());
            Assert.True(resolved.Task.Wait(5000));
            Assert.Equal(OperationResult.Failed, resolved.Task.Result.OperationResult);
        }
    }
}
