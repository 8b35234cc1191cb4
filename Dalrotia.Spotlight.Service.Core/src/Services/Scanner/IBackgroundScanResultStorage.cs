/*
 * Adds write operations to the read-only provider. Persist stores a UTC timestamp together with
 * findings, Cleanup receives the allowed issue types, and ClearFindings removes the findings.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    internal interface IBackgroundScanResultStorage : IBackgroundScanResultProvider
    {
        void Persist(DateTime timestampUtc, IEnumerable<Finding> findings);
        void Cleanup(IReadOnlyCollection<IssueType> allowedIssueTypes);
        void ClearFindings();
    }
}
