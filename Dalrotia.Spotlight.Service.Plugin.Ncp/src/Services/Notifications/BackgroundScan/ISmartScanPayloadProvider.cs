/*
 * Declares building a read-only map of named property values from a collection of scan findings.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal interface ISmartScanPayloadProvider
    {
        IReadOnlyDictionary<string, object> GetProperties(IReadOnlyCollection<Finding> findings);
    }
}
