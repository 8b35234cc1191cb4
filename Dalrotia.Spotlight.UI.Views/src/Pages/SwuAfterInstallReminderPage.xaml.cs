/*
 * Binds the injected view model as DataContext before InitializeComponent. Its page attribute
 * pairs LogoCenteredCloseButton title bar actions with a hidden left menu.
 */
using System.Windows.Controls;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.LogoCenteredCloseButton, LeftMenuVisibility.Hide)]
    public partial class SwuAfterInstallReminderPage : UserControl
    {
        public SwuAfterInstallReminderPage(SwuAfterInstallReminderPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
