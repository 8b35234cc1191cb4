/*
 * Supplies an issue type together with its details as a Json.NET JArray.
 */
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface IIssueDetailsPayloadProvider
    {
        (IssueType issueType, JArray details) GetPayload();
    }
}
