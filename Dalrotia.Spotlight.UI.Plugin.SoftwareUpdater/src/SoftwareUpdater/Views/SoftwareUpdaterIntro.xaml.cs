using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    [ExportEx]
    public partial class SoftwareUpdaterIntro
    {
        public SoftwareUpdaterIntro(SoftwareUpdaterIntroViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
