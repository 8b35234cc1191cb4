using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Dalrotia.Common.ZipArchive;
using Xunit;

namespace Spotlight.Tests.ZipArchive
{
    public class ZipArchiveHandlerTests
    {
        [Fact]
        public void ExtractsEveryEntryInOrderUnderItsPathInTheArchive()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            try
            {
                using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                {
                    foreach (var (name, text) in new[] { ("signature.json", "sig"), ("content/a.txt", "first"), ("b.bin", "") })
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        {
                            writer.Write(text);
                        }
                    }
                }

                var entries = new ZipArchiveHandler().ExtractBytes(new FileInfo(path));

                Assert.Equal(new[] { "signature.json", "content/a.txt", "b.bin" }, entries.Select(e => e.FilePath));
                Assert.Equal("first", Encoding.UTF8.GetString(entries[1].Bytes));
                Assert.Empty(entries[2].Bytes);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
