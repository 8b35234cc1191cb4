/*
 * Holds a drive's file table, loaded through a loader factory, and answers lookups on it by id, by
 * full path, by name extension and by wildcard folder path. The public Load stores the drive, its
 * two-character root such as "C:", and both factories. The private Load then pulls a
 * FileSystemData, relays loader progress through OnProgress, and indexes record ids by name index.
 * Items handed out are built by the item factory from Data.Records, with record 0 as the root, and
 * they read their details back from this object's Data and RootDrive. Fetch and AllItemIds give
 * null or empty until a load has succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class FileSystem : IFileSystem, IFileSystemItemContainer
    {
        /// <summary>
        /// Maps a name index (a record's Name, which points into Data.Names) to the ids of every
        /// record with that name; it is rebuilt on each successful load and used by
        /// FindFilesByExtension to go from matching names to records.
        /// </summary>
        private readonly Dictionary<int, List<int>> _name2Id = new Dictionary<int, List<int>>();
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileSystem>(Common.Utils.Logging.Component.SystemSpeedup);

        private IFileSystemLoaderFactory _fsLoaderFactory;
        private IFileSystemItemFactory _itemFactory;
        /// <summary>
        /// True once the loader returned a non-null Data; Fetch and AllItemIds test it before
        /// touching Data.
        /// </summary>
        private bool _loaded;

        public FileSystemData Data { get; private set; }
        public DriveInfo Drive { get; set; }
        public string RootDrive { get; set; }
        /// <summary>
        /// A new item is built on each read from record 0, which the code treats as the drive root.
        /// </summary>
        public IFileSystemItem Root => _itemFactory.Create(Data.Records[0], this);

        /// <summary>
        /// Returns null before a load or when id is past the end of Records; a given itemFactory
        /// overrides the one passed to Load for this call only.
        /// </summary>
        public IFileSystemItem Fetch(int id, IFileSystemItemFactory itemFactory = null)
        {
            if (_loaded == false || Data.Records.Count <= id)
            {
                return null;
            }

            return (itemFactory ?? _itemFactory).Create(Data.Records[id], this);
        }

        public IEnumerable<int> AllItemIds => _loaded ? Data.Records.Select(item => item.Id) : Enumerable.Empty<int>();

        /// <summary>
        /// Load the filesystem
        /// </summary>
        /// <param name="drive">Root directory to search, the filesystem will be created from this root directory, include this in the filesystem</param>
        /// <param name="fsLoaderFactory">This factory should already have the complete configuration for the required system and beared all the required info, so the Load method does not need any items and can load new systems without reconfiguring the loaderfactory</param>
        /// <param name="itemFactory">The itemfactory is needed for the search methods on the filesystem level, like find files etc</param>
        public bool Load(DriveInfo drive, IFileSystemLoaderFactory fsLoaderFactory, IFileSystemItemFactory itemFactory)
        {
            try
            {
                Drive = drive;
                // Keeps the first two characters of the root directory name, so "C:\" becomes
                // "C:"; Find, FindFolders and each item's FullNameParts use this as the first path
                // segment.
                RootDrive = Drive.RootDirectory.Name.Substring(0, 2);
                _fsLoaderFactory = fsLoaderFactory;
                _itemFactory = itemFactory;

                // Any exception from the drive or the loader is logged and turned into false
                // rather than thrown.
                return Load();
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Error while loading filesystem");

                return false;
            }
        }

        public void CancelLoading()
        {
            // Forwards to the loader factory; does nothing if Load has not yet stored one.
            _fsLoaderFactory?.Cancel();
        }

        /// <summary>
        /// Raised with the loader factory's progress values, only while the private Load is
        /// running.
        /// </summary>
        public event Action<double> OnProgress;

        public IFileSystemItem Find(string name)
        {
            // Splits on backslashes and drops empty segments, so "C:\Windows\" and "C:\Windows"
            // give the same list.
            var inputNames = name.Split('\\').Select(n => n.Replace("\\", string.Empty)).Where(n => !string.IsNullOrEmpty(n)).ToList();
            if (!inputNames.Any())
                return null;

            var root = inputNames.First();
            // The first segment must equal RootDrive ignoring case; a path on another drive yields
            // null.
            if (string.Compare(RootDrive, root, StringComparison.OrdinalIgnoreCase) != 0)
                return null;

            var last = Root;

            // Inputfile was within root
            if (inputNames.Count == 1)
                return last;

            // Walks folder by folder from the root; the walk stops at the first segment that is
            // not a subfolder, leaving last on the deepest matched folder and newLast null.
            IFileSystemItem newLast = null;
            var matchedFolders = 0;
            foreach (var folderName in inputNames.Skip(1))
            {
                newLast = last.SubFolder(folderName);
                if (newLast == null)
                    break;
                last = newLast;
                matchedFolders++;
            }

            // newLast is non-null only when every segment after the drive matched a folder, so the
            // path names a folder.
            if (newLast != null)
                return newLast;

            // Looks for the last segment as a file only when the walk reached the second-to-last
            // segment, so a partly wrong path returns null.
            if (matchedFolders != inputNames.Count - 2)
                return null;
            // For "C:\Windows\notepad.exe": Windows matches (matchedFolders 1), notepad.exe is no
            // subfolder, and 1 equals 3 - 2, so the file is looked up inside Windows.
            return last.File(inputNames.Last());
        }

        public List<IFileSystemItem> FindFilesByExtension(string extension)
        {
            // Names are matched with string.EndsWith(string), which is case-sensitive and uses the
            // current culture, so ".LOG" does not match ".log"; one name can yield several
            // records.
            var names = new List<IFileSystemItem>();

            // Any exception ends the scan, and the matches found so far are still returned.
            try
            {
                // this works with the assumption that the filesystem internal files refer to the names dictionary
                for (var nid = 0; nid < Data.Names.Count; nid++)
                    if (Data.Names[nid].EndsWith(extension))
                    {
                        // A name index with no entry in _name2Id is logged and skipped.
                        if (!_name2Id.ContainsKey(nid))
                        {
                            _logger.Error("Nid {Nid} cannot be converted into id", nid);
                            continue;
                        }

                        // Keeps only records whose attributes lack Directory, so a folder named
                        // like "x.log" is left out, and builds each item through the stored item
                        // factory.
                        var name = _name2Id[nid]
                            .Where(i => !Data.Attributes[i].HasFlag(FileAttributes.Directory))
                            .Select(i => _itemFactory.Create(Data.Records[i], this));
                        names.AddRange(name); // This id Belongs to the name with extension
                    }
            }
            catch (Exception e)
            {
                _logger.Error(e, "FindFilesByName unknown error: {Message}", e.Message);
            }

            return names;
        }


        public List<IFileSystemItem> FindFolders(string pathWithWildcards, bool recursive)
        {
            var result = new List<IFileSystemItem>();

            var names = pathWithWildcards.Split('\\').Select(n => n.Replace("\\", string.Empty)).Where(n => !string.IsNullOrEmpty(n)).ToList();

            if (names.Count == 0)
                return result;

            // The first segment becomes a pattern via WildcardToRegex and must match RootDrive;
            // otherwise the result is empty.
            var names_rootNameRegex = names.First().WildcardToRegex();
            if (!names_rootNameRegex.IsMatch(RootDrive))
                return result;

            result.Add(Root);

            // A bare drive pattern returns the root, plus every folder below it when recursive is
            // set.
            if (names.Count == 1)
            {
                if (recursive)
                {
                    result.AddRange(Root.RecursiveSubFolders);
                }

                return result;
            }


            // Each further segment replaces the result with the matching subfolders of all current
            // matches, one level per segment: "C:\Users\X\Docs" goes root, then Users, then X
            // inside Users, then Docs inside that. Once the list is empty it stays empty.
            for (var cc = 1; cc < names.Count; cc++)
            {
                var nextName = names[cc];

                result = result.SelectMany(f => f.FindSubFolders(nextName)).ToList();
            }

            // Appends all folders below each final match after the matches themselves.
            if (recursive) result.AddRange(result.SelectMany(f => f.RecursiveSubFolders).ToList());

            return result;
        }

        private void UpdateProgress(double progress)
        {
            OnProgress?.Invoke(progress);
        }

        private bool Load()
        {
            // Subscribed only for the duration of the loader call, so OnProgress reports this load
            // and not later ones.
            _fsLoaderFactory.OnProgress += UpdateProgress;
            Data = _fsLoaderFactory.Load(Drive, false);
            _fsLoaderFactory.OnProgress -= UpdateProgress;
            // A null Data, or a Data with null Records, counts as failure.
            _loaded = Data != null;

            if (_loaded == false || Data?.Records == null)
            {
                _logger.Warning("loading filesystem failed");
                return false;
            }

            // Cleared before rebuilding so entries from a previous load don't linger.
            _name2Id.Clear();

            // Groups record ids by name index; for example, two records that both have Name 7 give
            // _name2Id[7] = [their two ids].
            foreach (var mi in Data.Records)
            {
                if (_name2Id.ContainsKey(mi.Name))
                {
                    _name2Id[mi.Name].Add(mi.Id);
                    continue;
                }

                _name2Id[mi.Name] = new List<int> { mi.Id };
            }

            _logger.Verbose("loading filesystem complete, {Count} files", Data.Records.Count);

            return true;
        }
    }
}
