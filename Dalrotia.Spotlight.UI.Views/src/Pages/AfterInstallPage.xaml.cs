/*
 * Code-behind for the after-install page, exported to the container and tagged with the Close
 * title-bar action and no left menu; the injected view model is set as DataContext before
 * InitializeComponent.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    ///   Interaction logic for AfterInstallPage.xaml.
    /// </summary>
    [PageConfiguration(TitleBarActions.Close, LeftMenuVisibility.None)]
    [ExportEx]
    public partial class AfterInstallPage
    {
        public AfterInstallPage(AfterInstallPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
