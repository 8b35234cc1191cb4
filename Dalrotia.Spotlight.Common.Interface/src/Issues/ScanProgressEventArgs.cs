using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Scan progress per issue type.
    /// </summary>
    public class ScanProgressEventArgs : EventArgs
    {
        public ScanProgressEventArgs(IDictionary<IssueType, Progress> progress)
        {
            Progress = progress;
        }

        public IDictionary<IssueType, Progress> Progress { get; }
    }
}
