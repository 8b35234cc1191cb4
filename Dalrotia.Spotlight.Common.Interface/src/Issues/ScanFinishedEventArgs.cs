using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Result of a scan. Prerequisites and error messages stay null when they are not given.
    /// </summary>
    public class ScanFinishedEventArgs : EventArgs
    {
        public ScanFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> findings,
            IEnumerable<Prerequisite> prerequisites = null, IEnumerable<string> errorMessages = null)
        {
            OperationResult = operationResult;
            Findings = findings;
            Prerequisites = prerequisites;
            ErrorMessages = errorMessages;
        }

        /// <summary>
        /// A null message gives no error messages.
        /// </summary>
        public ScanFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> findings,
            IEnumerable<Prerequisite> prerequisites, string errorMessage)
            : this(operationResult, findings, prerequisites, errorMessage == null ? new string[0] : new[] { errorMessage })
        {
        }

        public OperationResult OperationResult { get; }

        public IEnumerable<Finding> Findings { get; }

        public IEnumerable<Prerequisite> Prerequisites { get; }

        public IEnumerable<string> ErrorMessages { get; }
    }
}
