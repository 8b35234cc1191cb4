using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Processes that must be closed before issues of the type can be resolved.
    /// </summary>
    [Serializable]
    public class Prerequisite
    {
        public Prerequisite(IssueType issueType, IEnumerable<string> processesToClose)
        {
            IssueType = issueType;
            ProcessesToClose = processesToClose;
        }

        public IssueType IssueType { get; }

        public IEnumerable<string> ProcessesToClose { get; }
    }
}
