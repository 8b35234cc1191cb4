/*
 * ContainerControl subclass exported to the container; its injected SmartScanDashboardViewModel
 * becomes the DataContext before InitializeComponent runs.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.SmartScan;
using Dalrotia.Spotlight.UI.Styles.Controls;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.SmartScan
{
    [ExportEx]
    public partial class SmartScanDashboard : ContainerControl
    {
        public SmartScanDashboard(SmartScanDashboardViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
