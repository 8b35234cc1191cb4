using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterScanNoInternet
    {
        public SoftwareUpdaterScanNoInternet(SoftwareUpdaterScanNoInternetViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
