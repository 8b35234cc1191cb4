/*
 * Binds the firewall welcome markup to its injected WelcomePageFirewallViewModel. Unlike pages
 * declared with no title-bar actions, this page's attribute asks for a close action only, with the
 * left menu collapsed.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageFirewall.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.CloseOnly, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageFirewall : UserControl
    {
        public WelcomePageFirewall(WelcomePageFirewallViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
