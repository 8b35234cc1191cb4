/*
 * Loads several drives and serves their items by drive letter. Load builds one FileSystem per
 * available drive, folds the per-drive progress into one overall percentage and keeps only the
 * drives that loaded, returning true if any did. Fetch and AllItems read from the kept drives,
 * keyed by the lower-cased first letter of the drive name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class MultiDiskFileSystem : IMultiDiskFileSystem
    {
        public event Action<double> OnProgress;

        private readonly Dictionary<string, IFileSystemItemContainer> _disks =
            new Dictionary<string, IFileSystemItemContainer>();

        public IFileSystemItem Fetch(string diskName, int id)
        {
            // Only the first character counts, lower-cased, so "C:\" and "c" reach the same disk.
            var name = diskName.Substring(0, 1).ToLower();
            if (!_disks.ContainsKey(name))
            {
                return null;
            }

            return _disks[name].Fetch(id);
        }

        public bool Load(
            IEnumerable<string> driveNames,
            IFileSystemLoaderFactory fsLoaderFactory,
            IFileSystemItemFactory itemFactory)
        {
            var selectedDrives = fsLoaderFactory.GetAvailableDrives(driveNames);

            // Drives from an earlier Load are dropped first.
            _disks.Clear();
            for (var i = 0; i < selectedDrives.Count; i++)
            {
                var fs = new FileSystem();
                Action<double> progressHandler = (drivePercentage) =>
                {
                    // Each drive gets an equal share: with 4 drives, index 2 at 50 percent gives
                    // 2*100/4 + 50/4 = 62.5.
                    var total = i * 100.0f/selectedDrives.Count + drivePercentage/selectedDrives.Count;
                    OnProgress?.Invoke(Math.Min(100, total));
                };
                fs.OnProgress += progressHandler;

                if (fs.Load(selectedDrives[i], fsLoaderFactory, itemFactory))
                {
                    _disks.Add(selectedDrives[i].Name.Substring(0, 1).ToLower(), fs);
                }

                fs.OnProgress -= progressHandler;
            }

            return _disks.Any();
        }

        protected IEnumerable<MultiDiskFileInfo> AllItems()
        {
            // Lazy: items are created on each enumeration, taking attributes and size from the
            // disk's Data arrays at the item id.
            return _disks.SelectMany(disk => disk.Value.AllItemIds.Select(i =>
                new MultiDiskFileInfo()
                {
                    DriveName = disk.Key,
                    Id = i,
                    Attributes = disk.Value.Data.Attributes[i],
                    Size = disk.Value.Data.Sizes[i],
                    Item = disk.Value.Fetch(i),
                }));
        }
    }
}
