/*
 * Declares a resolver contract: StartResolve takes a session id and the details to exclude,
 * returns nothing, and reports back only through the progress and finished events.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    public interface IIssueResolver
    {
        event EventHandler<ProgressEventArgs> ResolveProgressChanged;
        event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude);
    }
}
