/*
 * The container constructs this exported page with a WelcomePageSwuViewModel, which becomes the
 * data context before InitializeComponent. Its PageConfiguration declares a close-only title bar
 * and a collapsed left menu.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageSwu.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.CloseOnly, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageSwu : UserControl
    {
        public WelcomePageSwu(WelcomePageSwuViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
