using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterScanProgress
    {
        public SoftwareUpdaterScanProgress(SoftwareUpdaterScanProgressViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
