/*
 * Binds the injected BetaInformationTabViewModel as DataContext before InitializeComponent, so
 * XAML bindings resolve against it from the first load.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    public partial class BetaInformationTab
    {
        public BetaInformationTab(BetaInformationTabViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
