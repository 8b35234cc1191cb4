/*
 * Code-behind for the about tab: the container supplies an AboutTabViewModel, which becomes the
 * DataContext before the XAML loads.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for AboutTab.xaml
    /// </summary>
    [ExportEx]
    public partial class AboutTab
    {
        public AboutTab(AboutTabViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
