/*
 * Binds the injected view model before InitializeComponent. TransientReuse makes the container
 * build a new page per resolve, and the page attribute uses LogoCenteredDismissButton with the
 * left menu hidden.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [TransientReuse]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.LogoCenteredDismissButton, LeftMenuVisibility.Hide)]
    public partial class IdentityAssistantNotificationPage : ContainerControl
    {
        public IdentityAssistantNotificationPage(IIdentityAssistantNotificationPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
