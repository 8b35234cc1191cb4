using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterScanError
    {
        public SoftwareUpdaterScanError(SoftwareUpdaterScanErrorViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
