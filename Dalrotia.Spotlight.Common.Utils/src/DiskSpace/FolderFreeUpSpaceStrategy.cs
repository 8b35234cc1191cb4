using System;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Utils.DiskSpace
{
    /// <summary>
    /// Frees space by deleting the files of a folder the product can do without (temporary files,
    /// downloaded updates), oldest first.
    /// </summary>
    internal sealed class FolderFreeUpSpaceStrategy : IFreeUpSpaceStrategy
    {
        private readonly string _folder;

        public FolderFreeUpSpaceStrategy(string folder)
        {
            _folder = folder;
        }

        public long GetCleanupPotential() => GetFiles().Sum(file => file.Length);

        public long FreeUpSpace(long size)
        {
            long freed = 0;
            foreach (var file in GetFiles().OrderBy(file => file.LastWriteTimeUtc))
            {
                if (freed >= size)
                {
                    break;
                }

                var length = file.Length;
                try
                {
                    file.Delete();
                    freed += length;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // A file in use stays; the next one is taken.
                }
            }

            return freed;
        }

        private FileInfo[] GetFiles() => Directory.Exists(_folder)
            ? new DirectoryInfo(_folder).GetFiles("*", SearchOption.AllDirectories)
            : new FileInfo[0];
    }
}
