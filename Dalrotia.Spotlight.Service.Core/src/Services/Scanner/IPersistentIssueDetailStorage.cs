/*
 * Returns the stored issue details for one issue type as a read-only collection.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IPersistentIssueDetailStorage
    {
        IReadOnlyCollection<IIssueDetail> GetDetails(IssueType issueType);
    }
}
