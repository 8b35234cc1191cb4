using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// One finding of a scanner by its id and resolution state; the details of particular issue
    /// types add their own data.
    /// </summary>
    [Serializable]
    public class IssueDetail : IIssueDetail
    {
        public IssueDetail()
        {
        }

        public IssueDetail(string id, State state)
        {
            Id = id;
            State = state;
        }

        public string Id { get; set; }

        public State State { get; set; }
    }
}
