/*
 * Dashboard model that exposes the command used to start a scan.
 */
using Dalrotia.Spotlight.UI.Common.Messaging;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels
{
    interface ISpeedupDashboardModel
    {
        ICommand RunScanCommand { get; }
    }
}
