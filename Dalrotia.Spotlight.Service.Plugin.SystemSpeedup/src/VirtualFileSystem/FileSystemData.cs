/*
 * Holds a loaded file table as parallel lists: the code reads SubItems, Sizes, Attributes and
 * Dates by record id, and reads Names by a record's Name index.
 */
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class FileSystemData
    {
        public List<FileSystemRecord> Records { get; set; }
        public List<string> Names { get; set; }
        public List<List<int>> SubItems { get; set; }
        public List<long> Sizes { get; set; }
        public List<FileAttributes> Attributes { get; set; }
        public List<Dates> Dates { get; set; }
    }
}
