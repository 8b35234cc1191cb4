/*
 * Internal contract that maps an issue type to its section name string.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    internal interface IIssueTypeToSectionNameConverter
    {
        string GetSectionName(IssueType issueType);
    }
}
