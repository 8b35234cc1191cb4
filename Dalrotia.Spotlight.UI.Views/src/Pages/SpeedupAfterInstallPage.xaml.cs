/*
 * Binds the injected view model as DataContext before InitializeComponent. Its page attribute
 * pairs LogoCenteredCloseButtonDelayed title bar actions with a hidden left menu.
 */
using System.Windows.Controls;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.LogoCenteredCloseButtonDelayed, LeftMenuVisibility.Hide)]
    public partial class SpeedupAfterInstallPage : UserControl
    {
        public SpeedupAfterInstallPage(SpeedupAfterInstallPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
