using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// What a scan found for one issue type: how many (or how much), how severe, and how much of it
    /// a free license may resolve. ulong.MaxValue as FreeValue means no free limit.
    /// </summary>
    [Serializable]
    public class Finding
    {
        public Finding(IssueType issueType, ulong value, Severity severity, ulong freeValue = ulong.MaxValue)
        {
            IssueType = issueType;
            Value = value;
            Severity = severity;
            FreeValue = freeValue;
        }

        public IssueType IssueType { get; }

        public ulong Value { get; }

        public Severity Severity { get; }

        public ulong FreeValue { get; }
    }
}
