using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Disk;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.Backend;
using Moq;
using Xunit;

namespace Spotlight.Tests.PrivacyPal
{
    public class ShredderTests : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();

        public void Dispose() => File.Delete(_file);

        [Fact]
        public void Overwrite_RunsEveryPassOverTheWholeFile_AndLeavesTheLastPattern()
        {
            File.WriteAllBytes(_file, Enumerable.Repeat((byte)'x', 1000).ToArray());
            var method = DeletionMethodFactory.GetSelectedDeletionMethod(ShredderMethod.VsItr);
            var passes = new List<int>();
            DeletionMethod.ProgressEventHandler onProgress = (size, total, pass, remaining) => passes.Add(pass);
            method.Progress += onProgress;

            using (var stream = new FileStream(_file, FileMode.Open, FileAccess.ReadWrite))
            {
                method.OverwriteWithPasses(stream, long.MaxValue, PseudoRandomGenManager.Instance.GetSelectedRndmGen());
            }
            method.Progress -= onProgress;

            Assert.Equal(Enumerable.Range(0, 7), passes);
            Assert.All(File.ReadAllBytes(_file), b => Assert.Equal(0xAA, b));
        }

        [Fact]
        public void ShredFile_ReportsWhyAFileStayed()
        {
            var backend = new Mock<IFileShredderBackend>();
            backend.Setup(b => b.ShredFile("locked")).Throws(new IOException("in use"));
            backend.Setup(b => b.ShredFile("renamed")).Throws(new Exception(DeletionError.RenameFileFailed.ToString()));
            backend.Setup(b => b.ShredFile("odd")).Throws(new Exception("boom"));
            var access = new Mock<IShredderFilesAndAccess>();
            access.Setup(a => a.CheckFileAccess(It.IsAny<string>(), false, 1)).Returns(DeletionError.None);
            access.Setup(a => a.CheckFileAccess("system", false, 1)).Returns(DeletionError.ExcludedFile);
            var shredder = new ShredderImplementation(backend.Object, new Mock<IWinDefragBackend>().Object, access.Object);

            var results = new[] { "ok", "locked", "renamed", "odd", "system" }.Select(p => shredder.ShredFile(p, false, 1).Result).ToArray();

            Assert.Equal(new[] { DeletionError.None, DeletionError.NotAllowedToDeleteFile, DeletionError.RenameFileFailed,
                DeletionError.GeneralError, DeletionError.ExcludedFile }, results);
            backend.Verify(b => b.ShredFile("system"), Times.Never);
        }

        [Fact]
        public void Progress_AddsUpFinishedFiles_AndKeepsTheLastTwoPercentForTrimming()
        {
            var backend = new Mock<IFileShredderBackend>();
            var shredder = new ShredderImplementation(backend.Object, new Mock<IWinDefragBackend>().Object, new Mock<IShredderFilesAndAccess>().Object);
            var progress = new List<double>();
            shredder.OnProgress += (s, e) => progress.Add(Math.Round(e.Progress, 4));
            shredder.Init(ShredderMethod.Delete, 300);

            foreach (var (size, pass) in new[] { (100L, 0), (100L, 1), (200L, 0), (200L, 1) })
            {
                backend.Raise(b => b.Progress += null, backend.Object, new FileShredderBackendProgressEventArgs
                {
                    CurrentFileSize = size, CurrentFilePass = pass, TotalPassesPerFile = 2, RemainingSize = 0
                });
            }

            Assert.Equal(new[] { 0.1633, 0.3267, 0.6533, 0.98 }, progress);
        }

        [Fact]
        public void Shred_RunsOnceAtATime_AndSortsWhatWasDeletedFromWhatRemained()
        {
            var access = new Mock<IShredderFilesAndAccess>();
            var prepared = new AccessInfos
            {
                Folders = new[] { new AccessInfo { Path = "denied", Access = DeletionError.NotAllowedToDeleteFolder } },
                Files = new[] { new AccessInfo { Path = "a", Access = DeletionError.None }, new AccessInfo { Path = "b", Access = DeletionError.None } }
            };
            access.Setup(a => a.Prepare(It.IsAny<List<string>>(), false, 1)).Returns(prepared);
            access.Setup(a => a.Expand(prepared, false, 1)).Returns(new ExpandedPathsInfo { Files = new[] { "a", "b" }, Folders = new string[0], AccumulatedFileSize = 2 });
            var release = new ManualResetEventSlim();
            var shredder = new Mock<IShredderImplementation>();
            shredder.Setup(s => s.ShredFile("a", false, 1)).Returns(() => { release.Wait(5000); return new ShreddingResultEntry { Path = "a", Result = DeletionError.None }; });
            shredder.Setup(s => s.ShredFile("b", false, 1)).Returns(new ShreddingResultEntry { Path = "b", Result = DeletionError.InUse });
            var host = new FileShredderServiceHost(null, new TaskRunner(), new Mock<IDiskInfoBackend>().Object, access.Object, shredder.Object);
            FileShredderFinishedEventArgs finished = null;
            host.ShredFinished += (s, e) => finished = e;
            var args = new FileShredderArgs { SessionId = 1, FileNames = new List<string> { "denied", "a", "b" }, DeletionMethod = ShredderMethod.Delete };

            Assert.Equal(Dalrotia.Spotlight.Common.Interface.Response.EResponse.Working, host.Shred(args).Response);
            Assert.Equal(Dalrotia.Spotlight.Common.Interface.Response.EResponse.InProgress, host.Shred(args).Response);
            release.Set();

            Assert.True(SpinWait.SpinUntil(() => finished != null, 5000));
            Assert.Equal(new[] { "a" }, finished.DeletedFilesAndFolders);
            Assert.Equal(new[] { "denied NotAllowedToDeleteFolder", "b InUse" }, finished.RemainingFilesAndFolders.Select(r => $"{r.Path} {r.Reason}"));
            shredder.Verify(s => s.Init(ShredderMethod.Delete, 2));
            shredder.Verify(s => s.Finish());
        }
    }
}
