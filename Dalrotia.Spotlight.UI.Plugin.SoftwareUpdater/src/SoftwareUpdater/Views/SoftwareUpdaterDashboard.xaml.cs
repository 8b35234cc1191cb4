using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    internal partial class SoftwareUpdaterDashboard
    {
        public SoftwareUpdaterDashboard(SoftwareUpdaterDashboardViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
