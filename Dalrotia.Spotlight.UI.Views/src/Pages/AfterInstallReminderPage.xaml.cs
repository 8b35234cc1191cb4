/*
 * Code-behind for the after-install reminder page, exported to the container and tagged with no
 * title-bar actions and no left menu; the injected view model is set as DataContext before
 * InitializeComponent.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for AfterInstallReminderPage.xaml
    /// </summary>
    [PageConfiguration(TitleBarActions.None, LeftMenuVisibility.None)]
    [ExportEx]
    public partial class AfterInstallReminderPage
    {
        public AfterInstallReminderPage(AfterInstallReminderPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
