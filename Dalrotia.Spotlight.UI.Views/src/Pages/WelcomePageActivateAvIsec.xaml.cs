/*
 * Binds the WelcomePageActivateAvIsec markup to its injected view model before InitializeComponent
 * runs. Its PageConfiguration declares no title-bar actions and a collapsed left menu, the same as
 * the plain welcome page.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageActivateAvIsec.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.None, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageActivateAvIsec : UserControl
    {
        public WelcomePageActivateAvIsec(WelcomePageActivateAvIsecViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
