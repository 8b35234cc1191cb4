/*
 * Requests that read an exclusion list of one ExclusionType, or replace it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class GetExclusionListRequest : DefaultArgs
    {
        /// <summary>
        /// With nothing set, the request targets the File list and carries SessionId -1.
        /// </summary>
        public GetExclusionListRequest()
        {
            ExclusionType = ExclusionType.File;
            SessionId = -1;
        }

        public ExclusionType ExclusionType { get; set; }
        public int SessionId { get; set; }
    }

    [Serializable]
    public class SetExclusionListRequest : DefaultArgs
    {
        /// <summary>
        /// Starts with the File type and an empty list, so Exclusions is not null after this
        /// constructor.
        /// </summary>
        public SetExclusionListRequest()
        {
            ExclusionType = ExclusionType.File;
            Exclusions = new List<string>();
        }

        /// <summary>
        /// ToList copies the sequence, so later changes to the source do not reach this request; a
        /// null sequence throws ArgumentNullException.
        /// </summary>
        public SetExclusionListRequest(ExclusionType exclusionType, IEnumerable<string> exclusions)
        {
            ExclusionType = exclusionType;
            Exclusions = exclusions.ToList();
        }

        public ExclusionType ExclusionType { get; set; }
        public List<string> Exclusions { get; set; }
        public bool IsDynamic { get; set; }
    }
}
