/*
 * One file inside a duplicate group, with an id, its full path, a selection flag, a flag for being
 * excluded but shown, and its modification date.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    [Serializable]
    public class DuplicateFile
    {
        public long Id { get; set; }
        public string FullFileName { get; set; }
        public bool IsSelected { get; set; }
        public bool ExcludedButShown { get; set; }
        public DateTime ModifiedDate { get; set; }

        public DuplicateFile()
        {
        }

        /// <summary>
        /// IsSelected is not set here, so a file built this way starts out unselected.
        /// </summary>
        public DuplicateFile(long id, string fullFileName, bool excludedButShown, DateTime modifiedDate)
        {
            Id = id;
            FullFileName = fullFileName;
            ExcludedButShown = excludedButShown;
            ModifiedDate = modifiedDate;
        }
    }
}
