/*
 * Response carrying an array of IssueType values alongside the status inherited from the base.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Issues;

    [Serializable]
    public class SupportedIssueTypesResponse : DefaultResponse
    {
        public IssueType[] SupportedIssueTypes { get; set; }
    }
}
