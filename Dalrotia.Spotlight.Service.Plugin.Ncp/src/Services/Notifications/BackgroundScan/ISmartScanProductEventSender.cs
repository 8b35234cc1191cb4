using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    /// <summary>
    /// Sends PRODUCT_EVENT that must contain the SmartScanned issue types
    /// </summary>
    internal interface ISmartScanProductEventSender
    {
        void Send(IReadOnlyCollection<Finding> findings);
    }
}
