using Dalrotia.Spotlight.Common.Interface.AnalyticsManager;
using Dalrotia.Spotlight.Common.Interface.ScannerEngineManager;
using Dalrotia.Spotlight.UI.Common.LicenseManager;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Plugin.Interface.Dashboard;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels
{
    /// <summary>
    /// Dashboard model that exposes the command used to run a scan.
    /// </summary>
    interface ISpeedupDashboardModel
    {
        ICommand RunScanCommand { get; }
    }
}
