/*
 * Binds the injected view model before InitializeComponent so bindings see it at once; unlike its
 * siblings, it uses MEF's Export attribute rather than ExportEx.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [Export]
    public partial class DesktopToMobileTab : UserControl
    {
        public DesktopToMobileTab(DesktopToMobileTabViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
