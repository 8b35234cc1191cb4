using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views
{
    [ExportEx]
    internal partial class SpeedupDashboard
    {
        public SpeedupDashboard(SpeedupDashboardViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
