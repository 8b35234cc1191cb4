/*
 * Returns the supported issue types read-only and raises an event after which callers can read
 * them again.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface IIssueTypeProvider
    {
        event EventHandler SupportedIssueTypesChanged;

        IReadOnlyList<IssueType> GetSupportedIssueTypes();
    }
}
