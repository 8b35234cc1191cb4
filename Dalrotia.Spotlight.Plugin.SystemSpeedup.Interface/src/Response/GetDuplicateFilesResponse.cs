/*
 * Returns the duplicates found as groups, each with a shared name, size, file type and its member
 * files.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class GetDuplicateFilesResponse : DefaultResponse
    {
        public List<DuplicateFileGroup> DuplicateFiles { get; set; }
    }
}
