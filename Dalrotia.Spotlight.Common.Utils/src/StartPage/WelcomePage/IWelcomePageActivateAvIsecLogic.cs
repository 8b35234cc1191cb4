/*
 * Returns the issue types this welcome page deals with, as a mutable List.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    public interface IWelcomePageActivateAvIsecLogic
    {
        List<IssueType> GetSupportedIssueTypes();
    }
}
