/*
 * Finds candidate duplicate files on a background task. Each public overload builds a filter
 * delegate for the private worker. The worker drops hidden, system and directory entries, applies
 * the filter, groups the files by size and known type, and raises Completed with those groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    [ExportEx(typeof(IDuplicateFileSystem))]
    [TransientReuse]
    public class DuplicateFileSystem : MultiDiskFileSystem, IDuplicateFileSystem
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileSystem>(Component.SystemSpeedup);
        public event EventHandler<IEnumerable<List<MultiDiskFileInfo>>> Completed;
        
        private List<List<MultiDiskFileInfo>> _duplicateFiles;

        public void DetectDuplicateFiles(long minFileSize)
        {
            // A minFileSize of zero or less skips size filtering, so every remaining file is
            // grouped.
            DetectDuplicateFiles(items =>
                minFileSize > 0 ? items.MinSize(minFileSize) : items
            );
        }

        public void DetectDuplicateFiles(IEnumerable<KnownFileType> types, bool ignoreSmallFiles)
        {
            DetectDuplicateFiles(items =>
            {
                // Null or empty types only logs an error, and the search then runs unfiltered over
                // all files.
                if (types == null || !types.Any())
                {
                    _logger.Error("No file types specified for the corresponding filter during duplicates search");
                    return items;
                }

                var filteredItems = items.FilterByType(types);
                return ignoreSmallFiles ? filteredItems.MinSizeByExtension() : filteredItems;
            });
        }

        private void DetectDuplicateFiles(Func<IEnumerable<MultiDiskFileInfo>, IEnumerable<MultiDiskFileInfo>> duplicateFilesFilter)
        {
            Task.Run(() =>
            {
                var existingItems = AllItems()
                    .WithoutAttributes(FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory);

                // Files match on size and known type alone, not on content: two 4096-byte files of
                // one type form a kept group, while a lone one is dropped.
                _duplicateFiles = duplicateFilesFilter(existingItems)
                    .GroupBy(i => new { i.Size, i.KnownType })
                    .Select(g => g.ToList())
                    .Where(g => g.Count > 1)
                    .ToList();

                // This is raised on the thread-pool thread, not the caller's, and each run
                // replaces the stored list.
                Completed?.Invoke(this, _duplicateFiles);
            });
        }        
    }
}
