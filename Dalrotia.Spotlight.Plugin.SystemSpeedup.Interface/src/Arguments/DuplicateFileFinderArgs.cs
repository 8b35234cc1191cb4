/*
 * Payloads for the duplicate file finder: an option for starting a scan, a change to one file's
 * selection, a progress report with a status and a fraction, and the settings lists of search
 * paths and file types.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class DuplicateFileFinderStartScanArgs : DefaultArgs
    {
        public bool IgnoreSmallFiles { get; set; }
    }

    [Serializable]
    public class DuplicateFileFinderSelectArgs : DefaultArgs
    {
        /// <summary>
        /// GroupId and FileId together pick one DuplicateFile inside one DuplicateFileGroup,
        /// matching their long Id properties.
        /// </summary>
        public long GroupId { get; set; }
        public long FileId { get; set; }
        public bool IsSelected { get; set; }
    }

    [Serializable]
    public class DuplicateFileFinderProgressResponseArgs : DefaultArgs
    {
        public Common.Interface.Response.EResponse Status { get; set; }
        public double Progress { get; set; }
    }

    [Serializable]
    public class DuplicateFileFinderSettingsArgs : DefaultArgs
    {
        public List<PathSelectionItem> SearchPaths { get; set; }

        public List<FileTypeSelectionItem> FileTypes { get; set; }
    }
}
