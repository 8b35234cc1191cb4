/*
 * Returns the duplicate finder settings as the same two lists that DuplicateFileFinderSettingsArgs
 * sends, search paths and file types, whose items compare by value through their Equals overrides.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class DuplicateFileFinderSettingsResponse : DefaultResponse
    {
        public List<PathSelectionItem> SearchPaths { get; set; }
        public List<FileTypeSelectionItem> FileTypes { get; set; }
    }
}
