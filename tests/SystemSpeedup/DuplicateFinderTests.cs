using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public sealed class DuplicateFinderTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "SpeedupDuplicates" + Guid.NewGuid().ToString("N"));

        public DuplicateFinderTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        private MultiDiskFileInfo File(string name, int size, int differingByte = -1)
        {
            var content = Enumerable.Range(0, size).Select(i => (byte)(i % 251)).ToArray();
            if (differingByte >= 0)
            {
                content[differingByte] ^= 0xFF;
            }

            var path = Path.Combine(_root, name);
            System.IO.File.WriteAllBytes(path, content);
            return new MultiDiskFileInfo(path) { Size = size };
        }

        [Fact]
        public void SmallFilesThatDifferInTheirLastBytesHashDifferently()
        {
            var hash = new DuplicateFileHash();
            var (one, other) = (Path.Combine(_root, "one.txt"), Path.Combine(_root, "other.txt"));
            System.IO.File.WriteAllText(one, "ok\n");
            System.IO.File.WriteAllText(other, "ok*");
            Assert.NotEqual(hash.GetFileHash(one, 0, 3), hash.GetFileHash(other, 0, 3));

            System.IO.File.WriteAllText(one, "a\n");
            System.IO.File.WriteAllText(other, "a*");
            Assert.NotEqual(hash.GetFileHash(one, 0, 2), hash.GetFileHash(other, 0, 2));
        }

        [Fact]
        public void FilesOfOneSizeAreDuplicatesOnlyWhenEveryClusterMatches()
        {
            var fileSystem = new Mock<IFileSystemBackend>();
            fileSystem.Setup(f => f.FileExists(It.IsAny<string>())).Returns<string>(System.IO.File.Exists);
            var backend = new DuplicateFileScannerBackend(Mock.Of<IFileSystemLoaderFactory>(), Mock.Of<IDuplicateFileSystem>(), new DuplicateFileHash(),
                fileSystem.Object, Mock.Of<IEnvironment>());
            var filterSameSizeFiles = typeof(DuplicateFileScannerBackend).GetMethod("FilterSameSizeFiles", BindingFlags.NonPublic | BindingFlags.Instance);
            List<List<MultiDiskFileInfo>> Duplicates(params MultiDiskFileInfo[] files) =>
                (List<List<MultiDiskFileInfo>>)filterSameSizeFiles.Invoke(backend, new object[] { files.ToList() });

            // Between one and two clusters long, differing after the first cluster.
            Assert.Empty(Duplicates(File("a.bin", 5000), File("b.bin", 5000, 4500)));
            // Exactly three clusters long, differing in the last cluster.
            Assert.Empty(Duplicates(File("c.bin", 12288), File("d.bin", 12288, 10000)));
            Assert.Equal(2, Duplicates(File("e.bin", 5000), File("f.bin", 5000)).Single().Count);
        }

        [Fact]
        public void ACleanAfterACompletedScanReportsItsOwnProgress()
        {
            var taskRunner = new Mock<ITaskRunner>();
            taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Action>())).Callback<Action>(action => action());
            var worker = new Mock<IWorkerProcess>();
            worker.Setup(w => w.StartAndWaitForExit()).Callback(() => worker.Raise(w => w.Exited += null, EventArgs.Empty));
            var workers = new Mock<IWorkerProcessFactory>();
            workers.Setup(w => w.Create(It.IsAny<string>())).Returns(worker.Object);
            var service = new HostDuplicateFileFinderService(Mock.Of<IHostCommunicationService>(), workers.Object, Mock.Of<IFileSystemBackend>(),
                Mock.Of<IDatabaseProvider>(), taskRunner.Object);
            var progress = new List<(EResponse, double)>();
            service.ProgressChanged += (sender, args) => progress.Add((args.Status, args.Progress));

            Assert.Equal(EResponse.Success, service.StartScan(new DuplicateFileFinderStartScanArgs()).Response);
            Assert.Equal((EResponse.Idle, 100.0), progress.Last());
            progress.Clear();

            Assert.Equal(EResponse.Success, service.StartClean().Response);
            Assert.Equal(new[] { (EResponse.StatusBusy, 1.0), (EResponse.StatusBusy, 2.0), (EResponse.Idle, 100.0) }, progress);
        }

        [Fact]
        public void AScanWhoseWorkerCannotStartLeavesTheFinderFreeForTheNextScan()
        {
            var (taskRunner, workers) = OptimizerTests.WorkerThatCannotStart();
            var service = new HostDuplicateFileFinderService(Mock.Of<IHostCommunicationService>(), workers, Mock.Of<IFileSystemBackend>(),
                Mock.Of<IDatabaseProvider>(), taskRunner);

            Assert.Equal(EResponse.Success, service.StartScan(new DuplicateFileFinderStartScanArgs()).Response);
            Assert.Equal(EResponse.Idle, service.GetStatus().Response);
            Assert.Equal(EResponse.Success, service.StartScan(new DuplicateFileFinderStartScanArgs()).Response);
        }
    }
}
