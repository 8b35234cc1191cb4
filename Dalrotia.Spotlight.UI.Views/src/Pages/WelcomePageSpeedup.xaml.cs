/*
 * Binds the speedup welcome markup to an injected WelcomePageSpeedupViewModel, assigned as data
 * context ahead of InitializeComponent. The PageConfiguration attribute declares a close-only
 * title bar with the left menu collapsed.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageSpeedup.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.CloseOnly, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageSpeedup : UserControl
    {
        public WelcomePageSpeedup(WelcomePageSpeedupViewModel welcomePageSpeedupViewModel)
        {
            this.DataContext = welcomePageSpeedupViewModel;
            InitializeComponent();
        }
    }
}
