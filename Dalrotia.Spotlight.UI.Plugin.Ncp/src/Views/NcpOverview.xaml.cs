using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Views
{
    /// <summary>
    /// Interaction logic for NcpOverview.xaml
    /// </summary>
    public partial class NcpOverview : UserControl
    {
        public NcpOverview(NcpOverviewViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
