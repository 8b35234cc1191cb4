using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterScanResult
    {
        public SoftwareUpdaterScanResult(SoftwareUpdaterScanResultViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
