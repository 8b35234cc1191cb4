/*
 * Reply carrying an exclusion list; the constructor chosen decides Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class ExclusionListResponse : DefaultResponse
    {
        /// <summary>
        /// The default reply reports failure, with Result false and an empty list rather than null.
        /// </summary>
        public ExclusionListResponse()
        {
            Result = false;
            Exclusions = new List<string>();
        }

        /// <summary>
        /// A reply built from a sequence reports success and keeps its own copy of the sequence
        /// through ToList.
        /// </summary>
        public ExclusionListResponse(IEnumerable<string> exclusions)
        {
            Result = true;
            Exclusions = exclusions.ToList();
        }

        public bool Result { get; set; }
        public List<string> Exclusions { get; set; }
    }
}
