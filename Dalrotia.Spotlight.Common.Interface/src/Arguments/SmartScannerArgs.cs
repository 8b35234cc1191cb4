/*
 * Messages for a smart scanner's two phases, scanning and resolving. Start requests are bound to a
 * session through ISessionBoundArgs and list the IssueTypes to handle. Resolve requests can also
 * exclude specific issue detail Ids and pick an ExecutionMode. Progress messages map each issue
 * type to its Progress. Finished messages report an OperationResult, findings and error messages.
 * The step finished message repeats the scan finished fields and adds the issue types that step
 * covered.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region StartScan

    [Serializable]
    public class SmartScannerStartScanArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }

        public List<IssueType> IssueTypes { get; set; }
    }

    #endregion StartScan

    #region GetDetails

    [Serializable]
    public class SmartScannerGetDetailsArgs : DefaultArgs
    {
        public IssueType IssueType { get; set; }

        public bool FreeOnly { get; set; }
    }

    #endregion GetDetails

    #region StartResolve

    [Serializable]
    public class SmartScannerStartResolveArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }

        public List<IssueType> IssueTypes { get; set; }

        /// <summary>
        /// Ids of individual issue details to leave out while resolving the listed types.
        /// </summary>
        public List<string> IssueDetailIdToExclude { get; set; }

        public ExecutionMode Mode { get; set; }
    }

    #endregion

    #region ScanProgress

    [Serializable]
    public class SmartScannerScanProgressArgs : DefaultArgs
    {
        public Dictionary<IssueType, Progress> Progress { get; set; }
    }

    #endregion

    #region ScanFinished

    [Serializable]
    public class SmartScannerScanFinishedArgs : DefaultArgs
    {
        public OperationResult OperationResult { get; set; }

        public List<Finding> Findings { get; set; }

        public List<string> ErrorMessages { get; set; }

        public List<Prerequisite> Prerequisites { get; set; }
    }

    #endregion

    #region ScanStepFinished
    [Serializable]
    public class SmartScannerScanStepFinishedArgs : DefaultArgs
    {
        public OperationResult OperationResult { get; set; }

        public List<Finding> Findings { get; set; }

        public List<string> ErrorMessages { get; set; }

        public List<Prerequisite> Prerequisites { get; set; }

        public List<IssueType> IssueTypes { get; set; }
    }
    #endregion

    #region ResolveProgress

    [Serializable]
    public class SmartScannerResolveProgressArgs : DefaultArgs
    {
        public Dictionary<IssueType, Progress> Progress { get; set; }
    }

    #endregion

    #region ResolveFinished

    [Serializable]
    public class SmartScannerResolveFinishedArgs : DefaultArgs
    {
        public OperationResult OperationResult { get; set; }

        /// <summary>
        /// Resolved and unresolved items split the findings by whether the resolve handled them.
        /// </summary>
        public List<Finding> ResolvedItems { get; set; }
        
        public List<Finding> UnresolvedItems { get; set; }
        
        public List<string> ErrorMessages { get; set; }
        
        /// <summary>
        /// Tells the receiver that a restart is required after the resolve.
        /// </summary>
        public bool RestartRequired { get; set; }
    }

    #endregion
}
