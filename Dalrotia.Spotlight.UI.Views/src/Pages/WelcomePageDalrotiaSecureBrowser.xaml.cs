using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageDalrotiaSecureBrowser.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.CloseOnly, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageDalrotiaSecureBrowser : UserControl
    {
        /// <summary>
        /// The keyed import picks the StartPageViewModel registered under
        /// "WelcomePageDalrotiaSecureBrowser", so renaming the key breaks resolution of this page.
        /// </summary>
        public WelcomePageDalrotiaSecureBrowser([ImportEx("WelcomePageDalrotiaSecureBrowser", typeof(StartPageViewModel))] StartPageViewModel vm)
        {
            // The context is set first so bindings created by InitializeComponent see this keyed
            // view model.
            this.DataContext = vm;
            InitializeComponent();
        }
    }
}
