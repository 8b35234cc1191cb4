/*
 * Contract for reading each zip entry's archive path and full bytes.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Common.ZipArchive
{
    public interface IZipArchiveHandler
    {
        IReadOnlyList<(string FilePath, byte[] Bytes)> ExtractBytes(FileInfo zipFile);
    }
}
