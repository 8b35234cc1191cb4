/*
 * Narrows sequences of MultiDiskFileInfo by attributes, file type and size, using deferred LINQ
 * filters meant to be chained. FilterByType and UpdateKnownFileType write each item's KnownType,
 * which MinSizeByExtension then reads to pick its threshold.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public static class MultiDiskFileInfoExtensions
    {
        public static IEnumerable<MultiDiskFileInfo> WithoutAttributes(this IEnumerable<MultiDiskFileInfo> items, FileAttributes attributes)
        {
            // Drops items with any of the given flags, and also every item inside a hidden or
            // system directory, whatever flags are passed.
            return items.Where(it=> (it.Attributes & attributes) == 0 && !it.Item.IsInAnyHiddenOrSystemDirectory);
        }

        public static IEnumerable<MultiDiskFileInfo> FilterByType(this IEnumerable<MultiDiskFileInfo> items, IEnumerable<KnownFileType> types)
        {
            if (types != null)
                return items.Where(it => {
                    // KnownType is written as a side effect on each enumeration, just before the
                    // type test that reads it.
                    it.KnownType = FileUtils.GetFileType(it.Item.Name, types);
                    return types.Contains(it.KnownType) && !it.Path.Contains("$MFT");
                });

            return items;
        }

        /// <summary>
        /// Minimum sizes in bytes: 1 &lt;&lt; 10 is 1024 and 1 &lt;&lt; 20 is 1048576.
        /// </summary>
        private static Dictionary<KnownFileType, long> FilterSizes { get; set; } = new Dictionary<KnownFileType, long>()
        {
            [KnownFileType.Audio] = 1 << 10,
            [KnownFileType.Video] = 1 << 20,
            [KnownFileType.Graphic] = 1 << 20,
            [KnownFileType.Document] = 1 << 10,
            [KnownFileType.Executable] = 1 << 20,
            [KnownFileType.Archive] = 1 << 20
        };

        public static IEnumerable<MultiDiskFileInfo> MinSize(this IEnumerable<MultiDiskFileInfo> items, long size)
        {
            return items.Where(it=> it.Size >= size);
        }

        public static IEnumerable<MultiDiskFileInfo> MinSizeByExtension(this IEnumerable<MultiDiskFileInfo> items)
        {
            // The threshold comes from KnownType, which must already be one of the six keys above;
            // for example, a 500 KB video is dropped and a 2 KB document is kept.
            return items.Where(it => it.Size >= FilterSizes[it.KnownType]);
        }

        public static IEnumerable<MultiDiskFileInfo> MaxSize(this IEnumerable<MultiDiskFileInfo> items, long size)
        {
            return items.Where(it=> it.Size <= size);
        }

        public static IEnumerable<MultiDiskFileInfo> UpdateKnownFileType(this IEnumerable<MultiDiskFileInfo> items)
        {
            items.ForEach(item => item.KnownType = FileUtils.GetFileType(item.Item.Name));
            return items;
        }
    }
}
