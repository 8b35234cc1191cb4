/*
 * A search path choice for the duplicate finder; it is checked by default and compares by value
 * across all six of its properties.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    [Serializable]
    public class PathSelectionItem
    {
        public long Id { get; set; }
        public bool IsChecked { get; set; } = true;
        public KnownFolder Folder { get; set; }
        public string Path { get; set; }
        public bool IsPredefined { get; set; }
        public bool Exists { get; set; }

        /// <summary>
        /// Path uses string equality, which is ordinal and case-sensitive, so paths ending in
        /// "Docs" and "docs" count as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            PathSelectionItem item = obj as PathSelectionItem;
            return item != null
                   && Id == item.Id
                   && Folder == item.Folder
                   && Path == item.Path
                   && IsChecked == item.IsChecked
                   && IsPredefined == item.IsPredefined
                   && Exists == item.Exists;
        }

        /// <summary>
        /// The constant hash of 1 keeps any two equal items on the same hash, whatever their
        /// mutable properties hold.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }
    }
}
