/*
 * Response listing issue details, with the generic type limited to reference types implementing
 * IIssueDetail.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Issues;

    [System.Serializable]
    public class SmartScannerGetDetailsResponse<T> : DefaultResponse where T : class, IIssueDetail
    {
        public List<T> IssueDetails { get; set; }
    }
}
