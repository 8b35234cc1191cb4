/*
 * Filters sequences of file-system items with deferred LINQ queries, so the checks run only when
 * the result is enumerated. Each filter returns its input unchanged when given its neutral
 * argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public static class FileSystemItemExtensions
    {
        public static IEnumerable<IFileSystemItem> HaveAttributes(this IEnumerable<IFileSystemItem> items,
            FileAttributes attributes)
        {
            if (attributes == 0)
            {
                return items;
            }

            // All requested flags must be present, so Hidden|System keeps only items marked both
            // hidden and system.
            return items.Where(item => (item.Attributes & attributes) == attributes);
        }

        public static IEnumerable<IFileSystemItem> OlderThan(this IEnumerable<IFileSystemItem> items, DateTime dt)
        {
            if (dt == DateTime.MinValue)
            {
                return items;
            }

            return items.Where(item => item.Modified < dt);
        }

        public static IEnumerable<IFileSystemItem> OnlyEmptyFilesOrFolders(this IEnumerable<IFileSystemItem> items)
        {
            return items.Where(item =>
                item.IsDirectory ? item.SubItems.Any() == false : item.Size == 0);
        }
    }
}
