using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// Loads the file tree of an NTFS drive from its master file table, read raw from the volume,
    /// which is much faster than walking the folders.
    /// </summary>
    internal unsafe class NtfsPartition : IFileSystemLoader
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NtfsPartition>(Component.SystemSpeedup);
        private bool _cancelled;

        public event Action<double> OnProgress;

        public void Cancel()
        {
            _cancelled = true;
        }

        /// <summary>
        /// Every file and folder reachable from the root folder (record 5), which gets id 0 and the
        /// drive name (C:); ids follow in breadth-first order.
        /// </summary>
        public FileSystemData Load(DriveInfo drive)
        {
            _cancelled = false;
            var records = new Dictionary<ulong, Record>();

            using (var disk = new NtfsDiskInfo(drive))
            using (var mft = new MasterFileTable(disk))
            {
                var parser = new MftFileRecordParser(disk);
                IMftFileRecordTemporaryDataReader data = parser;
                var fileCount = Math.Max(mft.FileCount, 1);
                ulong index = 0;
                OnProgress?.Invoke(0);

                while (!_cancelled && mft.GetNextChunk(out var chunk, out var length))
                {
                    var bytes = (byte*)chunk.ToPointer();
                    for (uint offset = 0; offset + disk.BytesPerFileRecord <= length; offset += disk.BytesPerFileRecord, index++)
                    {
                        if (!parser.InitNext(bytes + offset, disk.BytesPerFileRecord, index))
                        {
                            continue;
                        }

                        var entry = data.FileEntries.First();
                        records[index] = new Record
                        {
                            Parent = entry.ParentRecord,
                            Name = entry.Name,
                            Size = data.IsDirectory ? 0 : (long)data.DataSize,
                            Attributes = data.Attributes,
                            Dates = data.Dates
                        };
                    }

                    OnProgress?.Invoke(Math.Min(99.0, index * 100.0 / fileCount));
                }
            }

            _logger.Verbose("{Count} records read from the MFT of {Drive}", records.Count, drive.Name);
            var result = Build(drive, records);
            OnProgress?.Invoke(100);
            return result;
        }

        private static FileSystemData Build(DriveInfo drive, Dictionary<ulong, Record> records)
        {
            var children = records.Where(r => r.Key != MasterFileTable.ROOTDIRECTORY)
                .ToLookup(r => r.Value.Parent, r => r.Key);

            var data = new FileSystemData
            {
                Records = new List<FileSystemRecord>(records.Count),
                Names = new List<string>(),
                SubItems = new List<List<int>>(records.Count),
                Sizes = new List<long>(records.Count),
                Attributes = new List<FileAttributes>(records.Count),
                Dates = new List<Dates>(records.Count)
            };
            if (!records.ContainsKey(MasterFileTable.ROOTDIRECTORY))
            {
                return data;
            }

            var nameIndex = new Dictionary<string, int>();
            var queue = new Queue<(ulong Record, int Parent)>();
            queue.Enqueue((MasterFileTable.ROOTDIRECTORY, -1));
            while (queue.Count > 0)
            {
                var (recordNumber, parent) = queue.Dequeue();
                var record = records[recordNumber];
                var id = data.Records.Count;
                var name = id == 0 ? drive.Name.TrimEnd('\\') : record.Name;
                if (!nameIndex.TryGetValue(name, out var nameId))
                {
                    nameId = data.Names.Count;
                    data.Names.Add(name);
                    nameIndex.Add(name, nameId);
                }

                data.Records.Add(new FileSystemRecord { Id = id, Name = nameId, Parent = parent });
                data.Sizes.Add(record.Size);
                data.Attributes.Add(record.Attributes);
                data.Dates.Add(record.Dates);
                var isDirectory = (record.Attributes & FileAttributes.Directory) != 0;
                data.SubItems.Add(isDirectory ? new List<int>() : null);
                if (parent >= 0)
                {
                    data.SubItems[parent]?.Add(id);
                }

                if (isDirectory)
                {
                    foreach (var child in children[recordNumber])
                    {
                        queue.Enqueue((child, id));
                    }
                }
            }

            return data;
        }

        private sealed class Record
        {
            public ulong Parent { get; set; }
            public string Name { get; set; }
            public long Size { get; set; }
            public FileAttributes Attributes { get; set; }
            public Dates Dates { get; set; }
        }
    }
}
