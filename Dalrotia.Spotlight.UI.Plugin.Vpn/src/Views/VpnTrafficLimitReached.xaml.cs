/*
 * Code-behind for the view shown when the VPN traffic limit is reached; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for VpnTrafficLimitReached.xaml
    /// </summary>
    public partial class VpnTrafficLimitReached : UserControl
    {
        public VpnTrafficLimitReached()
        {
            InitializeComponent();
        }
    }
}
