/*
 * A plain list of startup-entry issue details, adding no members of its own.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    public class StartupIssueStorage : List<StartupEntriesIssueDetail>
    {
    }
}
