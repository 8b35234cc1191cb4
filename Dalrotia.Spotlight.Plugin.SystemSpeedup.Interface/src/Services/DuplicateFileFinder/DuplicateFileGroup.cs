/*
 * A group of duplicate files that share one name, size and known file type.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    [Serializable]
    public class DuplicateFileGroup
    {
        public long Id { get; set; }
        public string GroupFileName { get; set; }
        public long Size { get; set; }
        public KnownFileType Type { get; set; }

        public List<DuplicateFile> Files { get; set; }

        /// <summary>
        /// Leaves Files null until it is set.
        /// </summary>
        public DuplicateFileGroup()
        {
        }

        /// <summary>
        /// Copies files into a new list, so the caller's sequence is not shared; Id stays 0, and a
        /// null files argument throws ArgumentNullException.
        /// </summary>
        public DuplicateFileGroup(string groupFileName, long size, KnownFileType fileType,
            IEnumerable<DuplicateFile> files)
        {
            GroupFileName = groupFileName;
            Size = size;
            Type = fileType;
            Files = new List<DuplicateFile>(files);
        }
    }
}
