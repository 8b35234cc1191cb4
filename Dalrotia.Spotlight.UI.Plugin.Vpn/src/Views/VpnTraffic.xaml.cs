using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for VpnTraffic.xaml
    /// </summary>
    public partial class VpnTraffic : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; data comes from the inherited DataContext.
        /// </summary>
        public VpnTraffic()
        {
            InitializeComponent();
        }
    }
}
