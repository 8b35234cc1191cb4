/*
 * Presents one record of a loaded file table as an item, reading its name, size, attributes, dates
 * and children from the container's Data by record id. Paths are built by following Parent links
 * up to the root. Children are new FileSystemItem objects over the same container, and the
 * recursive properties walk down through subfolders. WinApiFileSystemInfo and FullSize instead
 * look at the live disk through the item's full path; FullSize falls back to the recorded size
 * when the path is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class FileSystemItem : IFileSystemItem
    {
        private readonly IFileSystemItemContainer _fileSystemItemContainer;
        private readonly FileSystemRecord _fileSystemRecord;

        public FileSystemItem(FileSystemRecord fileSystemRecord, IFileSystemItemContainer fileSystemItemContainer)
        {
            _fileSystemRecord = fileSystemRecord;
            _fileSystemItemContainer = fileSystemItemContainer;
        }

        public bool IsDirectory => (_fileSystemItemContainer.Data.Attributes[_fileSystemRecord.Id] & FileAttributes.Directory) != 0;

        /// <summary>
        /// The record's Name is an index into Data.Names, not text.
        /// </summary>
        public string Name => _fileSystemItemContainer.Data.Names[_fileSystemRecord.Name];

        public int Id => _fileSystemRecord.Id;

        public int Parent => _fileSystemRecord.Parent;

        public FileSystemInfo WinApiFileSystemInfo
        {
            get
            {
                // Checks the disk at the moment of the call, so the result is null for an item
                // deleted since the load, for a file/directory mismatch, or when the check throws.
                var path = FullName;

                try
                {
                    if (IsDirectory)
                    {
                        if (Directory.Exists(path)) return new DirectoryInfo(path);
                    }
                    else
                    {
                        if (System.IO.File.Exists(path)) return new FileInfo(path);
                    }
                }
                catch
                {
                    ;
                }

                return null;
            }
        }

        public string Path
        {
            get
            {
                var parts = FullNameParts;
                // Two parts mean a top-level item such as ["C:", "Windows"], whose path is "C:\"
                // with a trailing backslash; deeper items give, for example, "C:\Windows" with
                // none, and the root, with one part, gives an empty string.
                if (parts.Count == 2) return parts[0] + "\\";

                return string.Join("\\", FullNameParts.Take(parts.Count - 1).ToArray());
            }
        }

        /// <summary>
        /// The root (id 0) uses its own stored name plus a backslash instead of RootDrive; other
        /// items join their parts, for example "C:\Windows\notepad.exe".
        /// </summary>
        public string FullName => _fileSystemRecord.Id == 0 ? Name + "\\" : string.Join("\\", FullNameParts);

        public List<string> FullNameParts
        {
            get
            {
                var items = new List<string>(8); // x is the predicted path depth with chars like headroom: x[x:\]\x\x\x\x\x...              
                var currentRecord = _fileSystemRecord;
                while (currentRecord.Parent >= 0)     // and -1 is the root directory, the end of the recursion
                {
                    // Prepending while climbing gives the parts in root-to-leaf order; the root
                    // record's own name is never added, and RootDrive is put first instead.
                    items.Insert(0, _fileSystemItemContainer.Data.Names[currentRecord.Name]);
                    currentRecord = _fileSystemItemContainer.Data.Records[currentRecord.Parent];
                }

                items.Insert(0, _fileSystemItemContainer.RootDrive);
                return items;
            }
        }

        public long Size => _fileSystemItemContainer.Data.Sizes[_fileSystemRecord.Id];

        public FileAttributes Attributes => _fileSystemItemContainer.Data.Attributes[_fileSystemRecord.Id];

        /// <summary>
        /// Sums file lengths recursively, skipping files and folders that are reparse points so
        /// that links are not followed into other trees or around a loop. An error at any level
        /// keeps what that level had summed so far (its file total, or 0 if the files could not be
        /// listed), and the walk goes on.
        /// </summary>
        static long CalcDirSize(DirectoryInfo di)
        {
            long size = 0;

            try
            {
                size = di.EnumerateFiles().Where(f=>(f.Attributes & FileAttributes.ReparsePoint)==0).Sum(f => f.Length);
                size += di.EnumerateDirectories().Where(f=>(f.Attributes & FileAttributes.ReparsePoint)==0).Sum(CalcDirSize);
            }
            catch
            {
                ; // ignore errors calculating file size
            }

            return size;
        }

        public long FullSize
        {
            get
            {
                // Prefers the live size: a file's length, or a directory's summed contents. When
                // the path no longer exists, the size recorded at load time is returned.
                var wfsi = WinApiFileSystemInfo;
                if (wfsi != null)
                {
                    switch (wfsi)
                    {
                        case FileInfo fi: return fi.Length;
                        case DirectoryInfo di: return CalcDirSize(di);
                    }

                    return 0L;
                }

                return _fileSystemItemContainer.Data.Sizes[_fileSystemRecord.Id];

            }
        }

        public List<IFileSystemItem> GetSubFolders()
        {
            return SubItems.Where(i => i.IsDirectory).ToList();
        }

        public List<IFileSystemItem> FindSubFolders(string nameWithWildcards)
        {
            var nameRegexPattern = nameWithWildcards.WildcardToRegex();
            return SubItems.Where(n => (n.IsDirectory && nameRegexPattern.IsMatch(n.Name))).ToList();
        }

        public List<IFileSystemItem> GetFiles()
        {
            return SubItems.Where(i => !i.IsDirectory).ToList();
        }

        public IEnumerable<IFileSystemItem> SubItems
        {
            get
            {
                // Data.SubItems holds the child record ids for each item; a null entry means no
                // children.
                var ret= _fileSystemItemContainer.Data.SubItems[_fileSystemRecord.Id];

                if (ret == null) return new List<FileSystemItem>();

                // Lazy: each enumeration creates fresh items directly, without the item factory.
                return ret.Select(i => new FileSystemItem(_fileSystemItemContainer.Data.Records[i], _fileSystemItemContainer));
            }
        }

        public List<IFileSystemItem> RecursiveSubItems
        {
            get
            {
                // Direct children come first, then each subfolder's whole subtree in turn; for
                // example, a root holding a.txt and folder B, where B holds c.txt, gives [a.txt,
                // B, c.txt].
                var ret = SubItems.ToList();
                ret.AddRange(GetSubFolders().SelectMany(sf => sf.RecursiveSubItems));
                return ret;
            }
        }

        public List<IFileSystemItem> RecursiveSubFolders
        {
             get
             {
                 // Direct subfolders come first, then the nested folders of each one in turn, with
                 // no files.
                 var subFolders = GetSubFolders();
                 var ret = new List<IFileSystemItem>(subFolders);
                 ret.AddRange(subFolders.SelectMany(sf => sf.RecursiveSubFolders));

                 return ret;
             }
        }

        public DateTime Accessed => _fileSystemItemContainer.Data.Dates[_fileSystemRecord.Id].Accessed;

        public DateTime Modified => _fileSystemItemContainer.Data.Dates[_fileSystemRecord.Id].Modified;

        public DateTime Created => _fileSystemItemContainer.Data.Dates[_fileSystemRecord.Id].Created;

        public bool IsInAnyHiddenOrSystemDirectory
        {
            get
            {
                var id = _fileSystemRecord.Id;
                // Checks this item and each ancestor up to, but not including, the root (id 0); it
                // stops with false if an id cannot be fetched, as happens before a load.
                while (id > 0)
                {
                    var item = _fileSystemItemContainer.Fetch(id);
                    if (item == null) return false;
                    if ((item.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0) return true;
                    id = item.Parent;
                }

                return false;
            }
        }

        public IFileSystemItem SubFolder(string childName)
        {
            // Case-insensitive; the first match wins, and the result is null if none matches.
            return GetSubFolders().FirstOrDefault(n => string.Equals(n.Name, childName, StringComparison.OrdinalIgnoreCase));
        }

        public IFileSystemItem File(string fileName)
        {
            return GetFiles().FirstOrDefault(n => string.Equals(n.Name, fileName, StringComparison.OrdinalIgnoreCase));
        }


        public bool IsChild(IFileSystemItem parent)
        {
            // Only directories can be parents, and an item is not its own child; an ancestor at
            // any level counts, not just the direct parent.
            if (!parent.IsDirectory) return false;

            var parentId = parent.Id;

            if (_fileSystemRecord.Id == parentId) return false;

            var currentRecord = _fileSystemRecord;
            while (currentRecord.Parent >= 0) // and -1 is the root directory, the end of the recursion
            {
                if (currentRecord.Parent == parentId)
                {
                    return true;
                }

                currentRecord = _fileSystemItemContainer.Data.Records[currentRecord.Parent];
            }

            return false;
        }

        /// <summary>
        /// Same ancestor walk as IsChild but without the directory and same-id tests, so the
        /// parent's attributes are never read.
        /// </summary>
        public bool IsChildQuick(IFileSystemItem parent)
        {
            var parentId = parent.Id;
            var currentRecord = _fileSystemRecord;
            while (currentRecord.Parent >= 0) // and -1 is the root directory, the end of the recursion
            {  
                if (currentRecord.Parent == parentId)
                {
                    return true;
                }

                currentRecord = _fileSystemItemContainer.Data.Records[currentRecord.Parent];
            }

            return false;
        }

    }
}
