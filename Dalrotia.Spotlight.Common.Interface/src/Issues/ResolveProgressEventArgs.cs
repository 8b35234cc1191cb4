using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Resolve progress per issue type.
    /// </summary>
    public class ResolveProgressEventArgs : EventArgs
    {
        public ResolveProgressEventArgs(IDictionary<IssueType, Progress> progress)
        {
            Progress = progress;
        }

        public IDictionary<IssueType, Progress> Progress { get; }
    }
}
