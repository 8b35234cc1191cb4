/*
 * Binds the injected MainPageViewModel before InitializeComponent. Unlike the notification pages,
 * its attribute uses Default title bar actions and shows the left menu.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.Default, LeftMenuVisibility.Show)]
    public partial class MainPage
    {

        public MainPage(MainPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
