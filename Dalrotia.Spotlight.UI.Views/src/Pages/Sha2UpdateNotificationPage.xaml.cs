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
    public partial class Sha2UpdateNotificationPage : UserControl
    {
        public Sha2UpdateNotificationPage(ISha2UpdateNotificationPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
