using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Views
{
    /// <summary>
    /// Interaction logic for Ncp.xaml
    /// </summary>
    public partial class Ncp : UserControl
    {
        public Ncp(NcpViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
