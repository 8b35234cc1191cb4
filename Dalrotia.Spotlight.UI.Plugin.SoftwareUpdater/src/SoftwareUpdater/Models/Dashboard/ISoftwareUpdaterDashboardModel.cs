/*
 * Exposes only the command that runs a scan from the dashboard.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Dashboard
{
    internal interface ISoftwareUpdaterDashboardModel
    {
        ICommand RunScanCommand { get; }
    }
}
