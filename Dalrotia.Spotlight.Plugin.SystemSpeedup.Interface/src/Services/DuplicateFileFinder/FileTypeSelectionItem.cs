/*
 * A file type choice for the duplicate finder; it is checked unless set otherwise and compares by
 * value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;


namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    [Serializable]
    public class FileTypeSelectionItem
    {
        public long Id { get; set; }
        public bool IsChecked { get; set; } = true;
        public KnownFileType FileType { get; set; }

        /// <summary>
        /// Equal only to another FileTypeSelectionItem with the same Id, FileType and IsChecked;
        /// null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            FileTypeSelectionItem item = obj as FileTypeSelectionItem;
            return item != null
                   && Id == item.Id
                   && FileType == item.FileType
                   && IsChecked == item.IsChecked;
        }

        /// <summary>
        /// Every instance hashes to 1, so any two items that Equals accepts always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }
    }
}
