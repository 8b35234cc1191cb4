/*
 * Binds the welcome page markup to a WelcomePageViewModel injected by the container. The
 * PageConfiguration attribute declares no title-bar actions and a collapsed left menu for this
 * page.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;


namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePage.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.None, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePage : UserControl
    {
        public WelcomePage(WelcomePageViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
