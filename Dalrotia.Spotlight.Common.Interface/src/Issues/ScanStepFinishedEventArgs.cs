using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Result of one scanner within a scan, with the issue types that scanner covers.
    /// </summary>
    public class ScanStepFinishedEventArgs : ScanFinishedEventArgs
    {
        public ScanStepFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> findings,
            IEnumerable<Prerequisite> prerequisites, IEnumerable<string> errorMessages, IEnumerable<IssueType> issueTypes)
            : base(operationResult, findings, prerequisites, errorMessages)
        {
            IssueTypes = issueTypes;
        }

        public IEnumerable<IssueType> IssueTypes { get; }
    }
}
