using System;
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public sealed class DuplicateFinderTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "SpeedupDuplicates" + Guid.NewGuid().ToString("N"));

        public DuplicateFinderTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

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
    }
}
