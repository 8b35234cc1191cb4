/*
 * View that gets its DashboardTilesViewModel by constructor injection and sets it as DataContext
 * before loading its XAML.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    [ExportEx]
    public partial class DashboardTiles
    {
        public DashboardTiles(DashboardTilesViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
