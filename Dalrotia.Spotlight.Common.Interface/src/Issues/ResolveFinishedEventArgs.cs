using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Result of a resolve: what was resolved, what remains, and whether a restart is needed.
    /// Error messages stay null when they are not given.
    /// </summary>
    public class ResolveFinishedEventArgs : EventArgs
    {
        public ResolveFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> resolvedItems,
            IEnumerable<Finding> unresolvedItems, bool restartRequired = false)
            : this(operationResult, resolvedItems, unresolvedItems, null, restartRequired)
        {
        }

        public ResolveFinishedEventArgs(OperationResult operationResult, IEnumerable<Finding> resolvedItems,
            IEnumerable<Finding> unresolvedItems, IEnumerable<string> errorMessages, bool restartRequired)
        {
            OperationResult = operationResult;
            ResolvedItems = resolvedItems;
            UnresolvedItems = unresolvedItems;
            ErrorMessages = errorMessages;
            RestartRequired = restartRequired;
        }

        public OperationResult OperationResult { get; }

        public IEnumerable<Finding> ResolvedItems { get; }

        public IEnumerable<Finding> UnresolvedItems { get; }

        public IEnumerable<string> ErrorMessages { get; }

        public bool RestartRequired { get; }
    }
}
