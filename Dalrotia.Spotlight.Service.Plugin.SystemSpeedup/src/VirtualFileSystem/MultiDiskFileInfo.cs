/*
 * Carries one item of a scan across several drives: the drive key and item id, copies of its size,
 * attributes and modified date, and the resolved item.
 */
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem
{
    public class MultiDiskFileInfo
    {
        public MultiDiskFileInfo()
        {
            
        }

        public MultiDiskFileInfo(string path)
        {
            _path = path;
        }

        private string _path;
        public string DriveName { get; set; }
        public long Id { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Uses the path given to the constructor; otherwise it takes Item.FullName on first read
        /// and caches it.
        /// </summary>
        public string Path => _path ?? (_path = Item.FullName);
        public System.DateTime ModifiedDate { get; set; }
        public bool ExcludedButShown { get; set; }
        public FileAttributes Attributes { get; set; }
        public Common.Interface.KnownFileType KnownType { get; set; }
        public IFileSystemItem Item { get; set; }
        public bool IsDirectory { get; set; }
        public long FileHash { get; set; }
    }
}
