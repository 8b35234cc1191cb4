/*
 * Defines a regions view with a StatusBarStyle dependency property, so the containing XAML can
 * bind or style how its status bar looks.
 */
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for VpnRegions.xaml
    /// </summary>
    public partial class VpnRegions : UserControl
    {
        public VpnRegions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the value is default(VpnStatusBarStyle) until something
        /// sets or binds it.
        /// </summary>
        public static readonly DependencyProperty StatusBarStyleProperty =
            DependencyProperty.Register("StatusBarStyle", typeof(VpnStatusBarStyle), typeof(VpnRegions));

        public VpnStatusBarStyle StatusBarStyle
        {
            get { return (VpnStatusBarStyle)GetValue(StatusBarStyleProperty); }
            set { SetValue(StatusBarStyleProperty, value); }
        }
    }
}
