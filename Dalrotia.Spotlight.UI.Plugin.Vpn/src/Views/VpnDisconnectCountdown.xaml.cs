/*
 * Code-behind for the countdown view; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    public partial class VpnDisconnectCountdown : UserControl
    {
        public VpnDisconnectCountdown()
        {
            InitializeComponent();
        }
    }
}
