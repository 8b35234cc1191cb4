/*
 * Binds the injected view model as DataContext before InitializeComponent. Its page attribute
 * pairs Empty title bar actions with a hidden left menu.
 */
using System.Windows.Controls;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.Empty, LeftMenuVisibility.Hide)]
    public partial class DisabledByEmbargoPage : UserControl
    {
        public DisabledByEmbargoPage(DisabledByEmbargoPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
