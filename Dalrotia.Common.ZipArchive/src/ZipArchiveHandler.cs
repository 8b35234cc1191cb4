/*
 * Reads a zip file from disk and returns each entry's path within the archive along with its full
 * decompressed contents, in the order the archive lists them. Every entry is held in memory
 * together, so the result costs the archive's whole uncompressed size.
 */
using Dalrotia.Common.Guards;
using DryIocAttributes;
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Common.ZipArchive
{
    using System.IO.Compression;

    [ExportEx(typeof(IZipArchiveHandler), IfAlreadyExported.Keep)]
    public class ZipArchiveHandler : IZipArchiveHandler
    {
        public IReadOnlyList<(string FilePath, byte[] Bytes)> ExtractBytes(FileInfo zipFile)
        {
            Guard.NotNull(zipFile, nameof(zipFile));

            var entries = new List<(string FilePath, byte[] Bytes)>();

            using (var archive = System.IO.Compression.ZipFile.OpenRead(zipFile.FullName))
            {
                foreach (var entry in archive.Entries)
                {
                    using (var ms = new MemoryStream())
                    {
                        entry.Open().CopyTo(ms);
                        // Folder entries, whose paths end in a slash, come back with empty byte
                        // arrays.
                        var bytes = ms.ToArray();

                        // FullName holds the path within the archive, so entries in folders keep
                        // their folder paths.
                        entries.Add((entry.FullName, bytes));
                    }
                }
            }

            return entries;
        }
    }
}
