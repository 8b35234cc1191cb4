using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterProxy
    {
        public SoftwareUpdaterProxy(SoftwareUpdaterProxyViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
