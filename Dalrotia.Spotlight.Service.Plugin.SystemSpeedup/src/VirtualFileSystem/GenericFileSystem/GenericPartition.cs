/*
 * Walks a whole drive and builds a flat snapshot of its tree. Every entry gets a sequential
 * integer id, and collections keyed by that id hold the record (name index and parent id), child
 * id lists, sizes, attributes and timestamps; each name is stored once in a shared list. A
 * registry flag selects the walker: LoadV1 recurses and may load subdirectories in parallel, while
 * LoadV2 uses an explicit stack on one thread. Progress is reported against estimated used space,
 * and Cancel stops the walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.GenericFileSystem
{
    public class GenericPartition : IFileSystemLoader
    {
        /// <summary>
        /// Id of the last item assigned. Load resets it to -1 so that the root receives id 0.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// Starts at 1 so UpdateProgress does not divide by zero before Load sets the real
        /// estimate.
        /// </summary>
        private long _totalSize = 1;
        private long _progressedSize;
        /// <summary>
        /// Sorted by id so Values comes out in id order, even when LoadV1 inserts ids out of order
        /// from parallel threads.
        /// </summary>
        private SortedList<int, FileSystemRecord> _items;
        private SortedDictionary<string, int> _nameIndex;
        private List<string> _names;
        private SortedList<int, List<int>> _subItems;
        private SortedList<int, long> _sizes;
        private SortedList<int, FileAttributes> _attributes;
        private SortedList<int, Dates> _dates;
        private bool _cancelled;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GenericPartition>(Component.SystemSpeedup);
        private readonly IRegistry _registry;

        public GenericPartition(IRegistry registry)
        {
            _registry = registry;
        }
        public FileSystemData Load(DriveInfo drive)
        {
            // Estimated bytes to scan is used space plus 10%. Example: 500 GB total with 200 GB
            // free gives 300 GB used and an estimate of 330 GB. Taking the smaller of the two
            // free-space values gives the larger used figure.
            _totalSize = (long) ((drive.TotalSize - Math.Min(drive.TotalFreeSpace, drive.AvailableFreeSpace)) * 1.1);
            _progressedSize = 0;
            UpdateProgress();
            _cancelled = false;

            var oldState = IntPtr.Zero;
            // File system redirection is disabled for the walk. The finally block restores it from
            // oldState only if the disable call succeeded.
            var redirDisabled = Win32Wow64.Wow64DisableWow64FsRedirection(ref oldState);
            try
            {
                // 400000 is estimation of number of items on disk
                _items = new SortedList<int, FileSystemRecord>(400000);

                _nameIndex = new SortedDictionary<string, int>();
                _names = new List<string>(300000);

                _subItems = new SortedList<int, List<int>>(400000);
                _sizes = new SortedList<int, long>(400000);
                _attributes = new SortedList<int, FileAttributes>(400000);
                _dates = new SortedList<int, Dates>(400000);

                _index = -1;

                // Any value other than 1, including the default 0 when the value is absent,
                // selects LoadV1.
                if (_registry.ReadInteger(ProductDefinitions.RegKey, "UseGenericLoaderV2", 0) != 1)
                {
                    var root = GetRoot(drive);
                    LoadV1(-1, root);
                }
                else
                {
                    LoadV2(-1, drive.RootDirectory);
                }

                // Because each id-keyed collection is sorted, element i of every list belongs to
                // record i. Names is handed over as is.
                var result = new FileSystemData
                {
                    Records = _items.Values.ToList(),
                    Names = _names,
                    SubItems = _subItems.Values.ToList(),
                    Sizes = _sizes.Values.ToList(),
                    Attributes = _attributes.Values.ToList(),
                    Dates = _dates.Values.ToList(),
                };

                _nameIndex = null;
                _items = null;
                _names = null;
                _subItems = null;
                _sizes = null;
                _attributes = null;
                _dates = null;

                GC.Collect();

                // Forces the final report to 100, since the 10% margin keeps the size-based figure
                // below it.
                _progressedSize = _totalSize;
                UpdateProgress();

                return result;
            }
            finally
            {
                if (redirDisabled)
                {
                    Win32Wow64.Wow64RevertWow64FsRedirection(oldState);
                }
            }
        }

        /// <summary>
        /// The loaders check this flag before each item, and Load then still returns the partial
        /// data gathered so far.
        /// </summary>
        public void Cancel()
        {
            _cancelled = true;
        }

        public event Action<double> OnProgress;

        private void UpdateProgress()
        {
            // Reports the percent of the estimate covered, capped at 100. Example: 150 GB
            // progressed of a 330 GB estimate reports about 45.45.
            OnProgress?.Invoke(((double)(Math.Min(_progressedSize, _totalSize)) * 100) / _totalSize);
        }

        private IDirectoryInfo GetRoot(DriveInfo drive)
        {
            return new FileSystemInfoWrapper(drive.RootDirectory);
        }

        private int GetNameIndex(string name)
        {
            // Locked because LoadV1 may call this from several Parallel.ForEach threads. Example:
            // the first "desktop.ini" gets the next free index, say 7, and every later one gets 7
            // too.
            lock (_names)
            {
                if (_nameIndex.TryGetValue(name, out var index))
                {
                    return index;
                }

                index = _names.Count;
                _names.Add(name);
                _nameIndex[name] = index;
                return index;
            }
        }

        private IEnumerable<IFileSystemInfo> GetFileSystemInfos(IFileSystemInfo fileSystemInfo)
        {
            return (fileSystemInfo as IDirectoryInfo)?.SubItems ?? new List<IFileSystemInfo>();
        }

        private long GetSize(IFileSystemInfo fileSystemInfo)
        {
            return (fileSystemInfo as IFileInfo)?.Size ?? 0;
        }

        private void ProcessFileInfos(int index, IFileSystemInfo item)
        {
            var size = GetSize(item);
            lock (_sizes)
            {
                _sizes[index] = size;
            }

            _progressedSize += size;
        }

        /// <summary>
        /// Records a directory with size 0, lists its children and loads them. If listing fails,
        /// the directory keeps the null child list that LoadV1 stored and is recorded without
        /// children.
        /// </summary>
        private void ProcessDirectoryInfos(int index, IFileSystemInfo item)
        {
            lock (_sizes)
            {
                _sizes[index] = 0;
            }

            List<IFileSystemInfo> subItems;
            try
            {
                // ToList forces the wrapper's lazy enumeration here, inside the try, so that its
                // errors are caught.
                subItems = GetFileSystemInfos(item).ToList();
            }
            catch (UnauthorizedAccessException)
            {
                _logger.Warning("Access to {FullName} is denied", item.FullName);
                return;
            }
            catch (PathTooLongException)
            {
                _logger.Warning("Path to {FullName} is too long", item.FullName);
                return;
            }
            catch (Exception e)
            {
                _logger.Error(e, "GetFileSystemInfos for {FullName} failed: {Message}", item.FullName, e.Message);
                return;
            }

            lock (_subItems)
            {
                // The child list must exist before any child is loaded, because each child appends
                // its id to it.
                _subItems[index] = new List<int>(subItems.Count());
            }

            // process files first
            subItems.Where(s => (s.Attributes & FileAttributes.Directory) == 0).ForEach(f => LoadV1(index, f));

            // process folders later
            var directories = subItems.Where(s => (s.Attributes & FileAttributes.Directory) != 0).ToList();
            // With 10 or more subdirectories, they load through Parallel.ForEach. Their ids, and
            // their order in this directory's child list, then depend on thread timing. Fewer
            // subdirectories load in order on this thread.
            if (directories.Count >= 10)
            {
                Parallel.ForEach(directories, d => LoadV1(index, d));
            }
            else
            {
                directories.ForEach(d => LoadV1(index, d));
            }
        }

        /// <summary>
        /// Recursive depth-first loader. The id is taken before the children are visited, so a
        /// directory's id is smaller than its descendants'. Its record, attributes and dates are
        /// stored only after all descendants have loaded.
        /// </summary>
        private void LoadV1(int parent, IFileSystemInfo item)
        {
            if (_cancelled)
            {
                return;
            }
            var index = Interlocked.Increment(ref _index);
            if (index == int.MaxValue)
            {
                _logger.Error("loadV1: Max index reached");
                return;
            }

            var name = item.Name;

            // Every item starts with a null child list, and only readable directories replace it.
            // The parent's list is created before its children run, so the Add finds it.
            lock (_subItems)
            {
                _subItems[index] = null;
                if (parent >= 0)
                {
                    _subItems[parent].Add(index);
                }
            }

            if ((item.Attributes & FileAttributes.Directory) != 0)
            {
                if (index == 0)
                {
                    // Only the root (id 0) has its backslash removed, so "C:\" is stored as "C:".
                    name = name.Replace(@"\", string.Empty);
                }

                ProcessDirectoryInfos(index, item);

                UpdateProgress();
            }
            else
            {
                ProcessFileInfos(index, item);
            }

            var nameIndex = GetNameIndex(name);
            lock (_items)
            {
                _items[index] = new FileSystemRecord
                {
                    Id = index,
                    Name = nameIndex,
                    Parent = parent
                };
            }

            lock (_attributes)
            {
                _attributes[index] = item.Attributes;
            }

            lock(_dates)
            {
                _dates[index] = item.Dates;
            }
        }

        /// <summary>
        /// Iterative loader that runs on one thread and takes no locks. Two stacks pair each
        /// pending item with its parent id. Children are pushed in listed order and popped last
        /// first, so the last listed child gets the next id. The root keeps its name unchanged,
        /// backslash included.
        /// </summary>
        private void LoadV2(int parent, FileSystemInfo root)
        {
            var stack = new Stack<FileSystemInfo>(10000);
            var parents = new Stack<int>(10000);
            // Each item on the stack is paired with its parent id. The root gets the parent
            // argument, which is -1 from Load.
            stack.Push(root);
            parents.Push(parent);

            while (stack.Count > 0)
            {
                if (_cancelled)
                {
                    return;
                }

                var item = stack.Pop();
                parent = parents.Pop();

                var index = ++_index;
                if (index == int.MaxValue)
                {
                    _logger.Error("loadV2: Max index reached");
                    return;
                }


                _subItems[index] = null;
                if (parent >= 0)
                {
                    _subItems[parent].Add(index);
                }

                var nameIndex = GetNameIndex(item.Name);

                // Children are listed only when the item has the Directory attribute and is also a
                // DirectoryInfo object.
                if ((item.Attributes & FileAttributes.Directory) != 0 && item is DirectoryInfo di)
                {
                    _sizes[index] = 0;
                    try
                    {
                        // If listing throws, the directory keeps its null child list and is still
                        // recorded below, without children.
                        var subItems = di.GetFileSystemInfos();
                        _subItems[index] = new List<int>(subItems.Length);
                        foreach (var subItem in subItems)
                        {
                            stack.Push(subItem);
                            parents.Push(index);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        _logger.Warning("Access to {FullName} is denied", item.FullName);
                    }
                    catch (PathTooLongException)
                    {
                        _logger.Warning("Path to {FullName} is too long", item.FullName);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "GetFileSystemInfos for {FullName} failed: {Message}", item.FullName, e.Message);
                    }

                    UpdateProgress();
                }
                else
                {
                    // Only FileInfo items add to the progress total. UpdateProgress runs after
                    // each directory, not after each file.
                    if (item is FileInfo fi)
                    {
                        var size = fi.Length;
                        _sizes[index] = size;
                        _progressedSize += size;
                    }
                }

                _items[index] = new FileSystemRecord
                {
                    Id = index,
                    Name = nameIndex,
                    Parent = parent
                };
                _attributes[index] = item.Attributes;
                // Timestamps are read straight from FileSystemInfo here, not through the wrapper's
                // guarded getters.
                _dates[index] = new Dates
                {
                    Modified = item.LastWriteTime,
                    Accessed = item.LastAccessTime,
                    Created = item.CreationTime
                };
            }
        }
    }
}
