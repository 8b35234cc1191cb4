/*
 * Binds the injected view model before InitializeComponent so bindings see it. Its attribute pairs
 * LogoCenteredCloseButton title bar actions with a hidden left menu.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.LogoCenteredCloseButton, LeftMenuVisibility.Hide)]
    public partial class UpdateNotificationPage
    {
        public UpdateNotificationPage(IUpdateNotificationPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
