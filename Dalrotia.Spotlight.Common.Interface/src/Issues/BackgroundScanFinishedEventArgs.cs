using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Result of a background scan with the details of the issue types found. Findings and details
    /// are copied when the event is raised.
    /// </summary>
    public class BackgroundScanFinishedEventArgs : EventArgs
    {
        public BackgroundScanFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> findings,
            IEnumerable<Prerequisite> prerequisites, IEnumerable<string> errorMessages, IEnumerable<IIssueDetail> details)
        {
            OperationResult = operationResult;
            Findings = findings.ToList();
            Prerequisites = prerequisites;
            ErrorMessages = errorMessages;
            Details = details.ToList();
        }

        public OperationResult OperationResult { get; }

        public IReadOnlyCollection<Finding> Findings { get; }

        public IEnumerable<Prerequisite> Prerequisites { get; }

        public IEnumerable<string> ErrorMessages { get; }

        public IReadOnlyCollection<IIssueDetail> Details { get; }
    }
}
