/*
 * Gives read access to stored background scan results. The UTC timestamp and the findings are each
 * wrapped in their own Maybe, so either one can be absent.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IBackgroundScanResultProvider
    {
        Maybe<DateTime> GetTimestampUtc();
        Maybe<IEnumerable<Finding>> GetFindings();
    }
}
