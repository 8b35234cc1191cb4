/*
 * One issue detail, identified by Id, with its Detected, Resolved or skipped State.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface IIssueDetail
    {
        string Id { get; }
        State State { get; }
    }
}
